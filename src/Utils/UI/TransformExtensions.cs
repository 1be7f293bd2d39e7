using System;
using UnityEngine;

namespace TelneMex.Utils.UI
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Moves the transform to its place among its siblings in name order.
        /// </summary>
        public static void SortByName(this Transform transform)
        {
            var parent = transform.parent;
            if (parent == null)
            {
                return;
            }
            int index = 0;
            foreach (Transform sibling in parent)
            {
                if (sibling != transform && string.CompareOrdinal(sibling.name, transform.name) < 0)
                {
                    index++;
                }
            }
            transform.SetSiblingIndex(index);
        }
    }
}
