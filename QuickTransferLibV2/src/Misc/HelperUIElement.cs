/*
 * Walks the visual tree below a parent depth-first and appends each element of type T to a list
 * that the caller supplies. The list is not cleared first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace QuickTransferLibV2.Misc
{
    public partial class HelperUIElement
    {
        /// <summary>
        /// 递归收集parent之下类型为T的元素
        /// </summary>
        public static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // The search stops at a match, so a T nested inside another T is not collected.
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }
    }
}
