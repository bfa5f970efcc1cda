/*
 * Holds one prompt at a time: PromptOptions stores its texts and returns a task that Choose
 * completes with the chosen index after clearing them, so null options mean no prompt is open.
 */
using UnityEngine;

using System.Threading.Tasks;

namespace Galnefen {
    public class AlertMenu : MonoBehaviour {
        public string title;
        public string message;
        public string[] options;
        private TaskCompletionSource<int> choice;

        public Task<int> PromptOptions(string title, string message, string[] options) {
            this.title = title;
            this.message = message;
            this.options = options;
            choice = new TaskCompletionSource<int>();
            return choice.Task;
        }

        public void Choose(int index) {
            title = null;
            message = null;
            options = null;
            choice.SetResult(index);
        }
    }
}
