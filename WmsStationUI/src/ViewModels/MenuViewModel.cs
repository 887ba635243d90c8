/*
 * Builds the tree of MenuItemViewModel entries that the station's navigation menu binds to. It
 * uses either a fixed built-in tree or one built from the role menus held in UApp.Menus. The
 * constructor picks the source once and then sends a MenuStatusUpdate through MApp, whichever
 * branch ran. Each builder assigns MenuItems a fresh collection. Each also adds one entry per
 * station group, read from UApp.GetStationGroups, under any item whose key equals
 * MenuKeys.MenuKeyDeliveryOperation. Headers come from localized ResLanguage strings in the fixed
 * tree and from each record's MenuName in the role tree.
 */
using System.Collections.ObjectModel;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsCircle.Entity;
using WmsLocalization.Assets;
using WmsServer.Core;

namespace WmsStationUI.ViewModels
{
    public class MenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Root level of the menu tree; each item can hold its own Children, giving nested groups.
        /// The setter is public, and each builder that assigns it puts in a new collection rather
        /// than clearing the existing one.
        /// </summary>
        public ObservableCollection<MenuItemViewModel> MenuItems { get; set; }

        /// <summary>
        /// The choice of source is made only here, so a later change to UApp.Menus does not rebuild
        /// this instance's MenuItems.
        /// </summary>
        public MenuViewModel()
        {
            // An empty dictionary counts the same as a missing one, so a role with no menu records
            // still gets the full default tree.
            if (UApp.Menus == null || UApp.Menus.Count == 0)
            {
                LoadDefaultMenuItems();
            }
            else
            {
                LoadRoleMenuItems();
            }
            MApp.Send(new MenuStatusUpdate(1));
        }

        /// <summary>
        /// Top-level leaves carry a Key, group items carry only Children, and the separator entry
        /// has neither Key nor Children. Some child entries set Status to "New"; the rest leave
        /// Status at its default.
        /// </summary>
        private void LoadDefaultMenuItems()
        {
            MenuItems = new ObservableCollection<MenuItemViewModel>
            {
                new MenuItemViewModel
                {
                    MenuHeader = ResLanguage.MyDesktop,
                    Key = "My Desktop",
                    IsSeparator = false
                },
                new MenuItemViewModel
                {
                    MenuHeader = ResLanguage.WelletraStationUI,
                    IsSeparator = true
                },
                new MenuItemViewModel
                {
                    MenuHeader = ResLanguage.UnAssign,
                    Children = new ObservableCollection<MenuItemViewModel>
                    {
                        new MenuItemViewModel { MenuHeader = ResLanguage.UnAssignDelivery,Key = "UnAssignDeliveryList" },
                        new MenuItemViewModel { MenuHeader = ResLanguage.UnAssignDeliveryItem, Key = "UnAssignDeliveryItem", Status = "New" },
                        new MenuItemViewModel { MenuHeader = ResLanguage.UnAssignReceive, Key = "UnAssignReceieList" },
                        new MenuItemViewModel { MenuHeader = ResLanguage.UnAssignReceiveItem, Key = "UnAssignReceiveItem", Status = "New" }
                    }
                },new MenuItemViewModel
                {
                    MenuHeader = ResLanguage.Delivery,
                    Children = new ObservableCollection<MenuItemViewModel>
                    {
                        new MenuItemViewModel { MenuHeader = ResLanguage.DeliveryList,Key = "DeliveryList" },
                        new MenuItemViewModel { MenuHeader = ResLanguage.DeliveryItem, Key = "DeliveryItem", Status = "New" },
                        new MenuItemViewModel { MenuHeader = ResLanguage.DeliveryTimeLine, Key = "DeliveryTimeLine" }
                    }
                },
                new MenuItemViewModel
                {
                    MenuHeader = ResLanguage.Receive,
                    Children = new ObservableCollection<MenuItemViewModel>
                    {
                        new MenuItemViewModel { MenuHeader = ResLanguage.ReceiveList,Key = "ReceiveList" },
                        new MenuItemViewModel { MenuHeader = ResLanguage.ReceiveItem, Key = "ReceiveItem" }
                    }
                },
                 new MenuItemViewModel
                {
                    MenuHeader =ResLanguage.Operation,
                    Key="DeliveryOperation"
                },
                new MenuItemViewModel
                {
                    MenuHeader = ResLanguage.Inventory,
                    Key="Inventory"
                },
                new MenuItemViewModel
                {
                    MenuHeader =  ResLanguage.ProductsInfo,
                    Key="Products"
                },new MenuItemViewModel
                {
                    MenuHeader =  ResLanguage.BotStatus,
                    Key="BotStatus"
                },
                new MenuItemViewModel
                {
                    MenuHeader = ResLanguage.Logs,
                    Key="Logs"
                },
                new MenuItemViewModel
                {
                    MenuHeader = ResLanguage.SystemAbout,
                    Key="System"
                }
            };

            // Station-group entries depend on run-time data, so they are added in this second pass
            // rather than in the initializer above. Group parents have no Key and never match.
            foreach (var item in MenuItems)
            {
                if (item.Key == MenuKeys.MenuKeyDeliveryOperation)
                {
                    // Delivery station groups are the ones fetched with OrderType.DELIVERY; receive
                    // groups use RECEIVE, as in the navigation dictionary.
                    var deliveryGroups = UApp.GetStationGroups(OrderType.DELIVERY);
                    var receiveGroups = UApp.GetStationGroups(OrderType.RECEIVE);

                    MenuItemViewModel deliveryParent = null;
                    MenuItemViewModel receiveParent = null;

                    // With both kinds present, two header nodes split the entries by order type;
                    // with one kind only, its entries sit directly under the operation item.
                    // Example: 2 delivery and 3 receive groups give a Delivery node with 2
                    // children and a Receive node with 3; 2 delivery and 0 receive give 2 direct
                    // children and no header nodes.
                    if (deliveryGroups.Count > 0 && receiveGroups.Count > 0)
                    {
                        deliveryParent = new();
                        deliveryParent.MenuHeader = ResLanguage.Delivery;
                        item.Children.Add(deliveryParent);

                        receiveParent = new();
                        receiveParent.MenuHeader = ResLanguage.Receive;
                        item.Children.Add(receiveParent);
                    }

                    if (deliveryGroups.Count > 0)
                    {
                        foreach (StationGroup deliveryGroup in deliveryGroups)
                        {
                            MenuItemViewModel menuItemViewModel = new();
                            // Header and key both end in the group ID, so group 7 gets the
                            // StationGroup value followed by "-7" as header and the
                            // MenuKeyDeliveryOperation value followed by "-7" as key; the suffix
                            // keeps each group's key distinct.
                            menuItemViewModel.MenuHeader = $"{MenuKeys.StationGroup}-{deliveryGroup.StationGroupID}";
                            menuItemViewModel.Key = $"{MenuKeys.MenuKeyDeliveryOperation}-{deliveryGroup.StationGroupID}";
                            // deliveryParent is non-null only in the both-lists case above.
                            if (deliveryParent != null)
                                deliveryParent.Children.Add(menuItemViewModel);
                            else item.Children.Add(menuItemViewModel);
                        }
                    }
                    if (receiveGroups.Count > 0)
                    {
                        foreach (var receiveGroup in receiveGroups)
                        {
                            MenuItemViewModel receiveMenu = new();
                            receiveMenu.MenuHeader = $"{MenuKeys.StationGroup}-{receiveGroup.StationGroupID}";
                            // Receive entries share the delivery header pattern but use the
                            // MenuKeyReceiveOperation prefix in the key, so a delivery group and a
                            // receive group with the same ID still get different keys.
                            receiveMenu.Key = $"{MenuKeys.MenuKeyReceiveOperation}-{receiveGroup.StationGroupID}";
                            // receiveParent is non-null only in the both-lists case above.
                            if (receiveParent != null)
                                receiveParent.Children.Add(receiveMenu);
                            else item.Children.Add(receiveMenu);
                        }
                    }
                }
            }
        }
        //根据角色加载菜单
        private void LoadRoleMenuItems()
        {
            // A null dictionary leaves MenuItems untouched; a non-null empty one yields an empty
            // collection.
            if (UApp.Menus == null) return;
            // Only the dictionary's values are used, ordered by MenuSort; each nested level below
            // is sorted the same way, so the dictionary's own order never shows in the menu.
            var rootMenu = UApp.Menus.Values.OrderBy(p => p.MenuSort);
            MenuItems = [];
            foreach (var item in rootMenu)
            {
                MenuItemViewModel root = new();
                root.MenuHeader = item.MenuName;
                // A record with sub-menus becomes a group node with no Key, separator flag or
                // Status; only leaf records copy those fields. Three levels are read, root, sub
                // and child, and SubMenus of a third-level record are never looked at.
                if (item.SubMenus.Count > 0)
                {
                    root.Children = [];
                    foreach (var subMenu in item.SubMenus.OrderBy(p=>p.MenuSort))
                    {
                        MenuItemViewModel sub = new();
                        sub.MenuHeader = subMenu.MenuName;
                        if (subMenu.SubMenus.Count > 0)
                        {
                            sub.Children = [];
                            foreach (var subMenuItem in subMenu.SubMenus.OrderBy(p => p.MenuSort))
                            {
                                MenuItemViewModel child = new();
                                child.MenuHeader = subMenuItem.MenuName;
                                child.Key = subMenuItem.MenuKey;
                                // MenuType 0 marks a separator; the Key has already been copied,
                                // so a separator record keeps its key too.
                                if (subMenuItem.MenuType == 0)
                                {
                                    child.IsSeparator = true;
                                }
                                // Status is copied only when non-empty, so null or empty values
                                // leave the view model's default in place.
                                if (!string.IsNullOrEmpty(subMenuItem.Status))
                                {
                                    child.Status = subMenuItem.Status;
                                }
                                sub.Children.Add(child);
                            }
                        }
                        else
                        {
                            sub.Key = subMenu.MenuKey;
                            if (subMenu.MenuType == 0)
                            {
                                sub.IsSeparator = true;
                            }
                            if (!string.IsNullOrEmpty(subMenu.Status))
                            {
                                sub.Status = subMenu.Status;
                            }
                        }
                        root.Children.Add(sub);
                    }
                }
                else
                {
                    // A root without sub-menus is a leaf and copies Key, separator flag and Status
                    // the same way as the inner leaves.
                    root.Key = item.MenuKey;
                    if(item.MenuType == 0)
                    {
                        root.IsSeparator = true;
                    }
                    if (!string.IsNullOrEmpty(item.Status))
                    {
                        root.Status = item.Status;
                    }
                    // Only delivery station groups (OrderType.DELIVERY) are appended in the role path.
                    // Receive groups are not added here, unlike the default set.
                    if (item.MenuKey == MenuKeys.MenuKeyDeliveryOperation)
                    {
                        // Each delivery group adds a child with the same header and key pattern as
                        // the default tree, for example the key prefix plus "-3" for group 3,
                        // placed directly under the root.
                        var stationGroups = UApp.GetStationGroups(OrderType.DELIVERY);
                        foreach (var stationGroup in stationGroups)
                        {
                            MenuItemViewModel menuItemViewModel = new();
                            menuItemViewModel.MenuHeader = $"{MenuKeys.StationGroup}-{stationGroup.StationGroupID}";
                            menuItemViewModel.Key = $"{MenuKeys.MenuKeyDeliveryOperation}-{stationGroup.StationGroupID}";
                            root.Children.Add(menuItemViewModel);
                        }
                    }
                }
                // OrderBy is stable, so roots with equal MenuSort keep the values' original
                // relative order.
                MenuItems.Add(root);
            }
        }
    }
}
