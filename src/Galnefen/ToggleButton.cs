/*
 * Confirm flips isOn and raises onConfirm, doing neither while the button is not interactable.
 */
using UnityEngine.UI;

using System;

namespace Galnefen {
    public class ToggleButton : Selectable {
        public bool isOn;
        public event Action onConfirm;

        public void Confirm() {
            if (!interactable) return;
            isOn = !isOn;
            onConfirm?.Invoke();
        }
    }
}
