/*
 * Menu entry for a device type. It forms a two-level tree through SubMenus and carries a key, sort
 * order, type, active flag and status.
 */
using System;
using System.Collections.Generic;

namespace WmsCircle.DataPack.Login
{
    public class Menu
    {
        public int MenuID { get; set; }

        public String MenuName { get; set; }
        public String MenuKey { get; set; }

        public int DeviceTypeID { get; set; }

        /// <summary>
        /// 常用工具
        /// </summary>
        public int IsActive { get; set; }
        /// <summary>
        /// 都是一级菜单，设置为0
        /// </summary>
        public int PreviousMenuID { get; set; }

        /// <summary>
        /// MenuSort is an ordering key; nothing here sorts SubMenus by it, and SubMenus may be
        /// null.
        /// </summary>
        public int MenuSort { get; set; }

        public String UpdateTime { get; set; }

        public String Status { get; set; }

        public int MenuType { get; set; }
        /// <summary>
        /// 二级菜单
        /// </summary>
        public List<Menu> SubMenus { get; set; }
    }
}
