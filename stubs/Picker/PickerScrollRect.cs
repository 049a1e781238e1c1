// Stand-in for the Picker asset's scroll rect: a list of PickerItem children under its content,
// one of them at the centre. No touch scrolling here: the game scrolls by index and the host
// with ScrollTo; each scroll raises onScrollToItem with the item that comes to the centre.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Picker
{
    public class PickerScrollRect : MonoBehaviour
    {
        [Serializable]
        public class PickerItemEvent : UnityEvent<GameObject> { }

        public RectTransform content;
        public PickerItemEvent onScrollToItem = new PickerItemEvent();

        /// <summary>Numbers the items by their order under the content.</summary>
        public void UpdateLayout()
        {
            List<PickerItem> items = Items();
            for (int i = 0; i < items.Count; i++)
            {
                items[i].index = i;
            }
        }

        public void ScrollToItemAtIndex(int index, bool immediate)
        {
            foreach (PickerItem item in Items())
            {
                if (item.index == index)
                {
                    ScrollTo(item);
                    return;
                }
            }
        }

        /// <summary>Host side: brings the item to the centre, as a user's scroll would.</summary>
        public void ScrollTo(PickerItem item)
        {
            onScrollToItem.Invoke(item.gameObject);
        }

        private List<PickerItem> Items()
        {
            Transform parent = content != null ? (Transform)content : transform;
            var items = new List<PickerItem>();
            for (int i = 0; i < parent.childCount; i++)
            {
                PickerItem item = parent.GetChild(i).GetComponent<PickerItem>();
                if (item != null)
                {
                    items.Add(item);
                }
            }
            return items;
        }
    }
}
