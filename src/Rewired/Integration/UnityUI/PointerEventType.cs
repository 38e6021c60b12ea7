using UnityEngine;
using Rewired;
using Rewired.Integration.UnityUI;

namespace Rewired.Integration.UnityUI {
    /// <summary>
    /// The type of pointer event being simulated.
    /// </summary>
    public enum PointerEventType {
        /// <summary>
        /// Mouse-type event.
        /// </summary>
        Mouse,
        /// <summary>
        /// Touch-type event.
        /// </summary>
        Touch
    }
}
