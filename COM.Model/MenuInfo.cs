/*
 * One node of a menu tree: an ID, a WPF Visibility and child nodes, which may be null.
 */
using System.Collections.Generic;
using System.Windows;

namespace COM.Model
{
    /// <summary>
    /// 菜单配置中的一个功能
    /// </summary>
    public class MenuInfo
    {
        public int ID { get; set; }

        public Visibility IsVisible { get; set; }

        public List<MenuInfo> Children { get; set; }
    }
}
