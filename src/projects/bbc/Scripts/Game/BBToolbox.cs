/*
 * Shared holder of the alert menu; GetAlertMenu wraps it in a finished task, null until assigned.
 */
using Galnefen;

using System.Threading.Tasks;

namespace BeastBreaker {
    public class BBToolbox {
        public static readonly BBToolbox I = new BBToolbox();

        public AlertMenu alertMenu;

        public Task<AlertMenu> GetAlertMenu() {
            return Task.FromResult(alertMenu);
        }
    }
}
