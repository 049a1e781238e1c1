// Stand-in for the Picker asset's item: its index in the list and the click event the host
// raises with Click().
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Picker
{
    public class PickerItem : MonoBehaviour
    {
        [Serializable]
        public class ItemClickEvent : UnityEvent<int> { }

        public int index;
        public ItemClickEvent onItemClick = new ItemClickEvent();

        /// <summary>Host side: a tap on the item.</summary>
        public void Click()
        {
            onItemClick.Invoke(index);
        }
    }
}
