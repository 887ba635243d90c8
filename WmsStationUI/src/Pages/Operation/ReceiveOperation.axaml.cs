/*
 * Hosts the receiving operation screen and opens one closable tab per delivery request number.
 * When a DeliveryPickingItemDesc message arrives through MApp, the handler either reselects the
 * existing tab whose header StackPanel is named after the request number or builds a new tab
 * around a DeliveryTabItemDetails. In both cases it then passes the request number and archive
 * type to that tab. When the control loads with a ReceiveOperationViewModel as DataContext, it
 * sends an add-session message for the view model's station group through NApp, registers itself
 * with the view model and hands the group id to two child controls. Unloading sends the matching
 * remove message.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Messaging;
using Irihi.Avalonia.Shared.Contracts;
using System.Collections.Generic;
using WmsCircle.DataPack;
using WmsCircle.Messaging;
using WmsServer.Core;
using WmsStationUI.Pages.Order;
using WmsStationUI.ViewModels;
using WmsStationUI.ViewModels.Operation;
using WmsStationUI.Views;

namespace WmsStationUI.Pages.Operation
{
    public partial class ReceiveOperation : UserControl
    {
        /// <summary>
        /// Details view of the request tab most recently reselected or created by the message
        /// handler.
        /// </summary>
        DeliveryTabItemDetails? itemDetails;
        public ReceiveOperation()
        {
            InitializeComponent();
            // Subscribed in the constructor, so this happens before Loaded fires and does not
            // depend on the load and unload handlers.
            MApp.Register<DeliveryPickingItemDesc>(this, DeliveryPickingItemDesc_handler);
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnLoaded;
        }
        private void OnUnLoaded(object? sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as ReceiveOperationViewModel;
            if (viewModel is not null)
            {
                NApp.SendMessage(MessageType.DELIVERY_REMOVE_ADMIN_USER_SESSION_TO_STATION_GROUP, new StationGroupIdRequest(viewModel.StationGroupId));
            }
        }
        private void DeliveryPickingItemDesc_handler(UserControl recipient, DeliveryPickingItemDesc message)
        {
            int tabIndex = 0;
            for (int i = 0; i < TabOperationControl.Items.Count; i++)
            {
                var item = TabOperationControl.Items[i] as TabItem;
                // Tabs are matched by the name of their header StackPanel, which the handler below
                // sets to the request number.
                if (item.Header is StackPanel && (item.Header as StackPanel).Name == message.RequestNo)
                {
                    tabIndex = i;
                    break;
                }
            }
            // Index 0 doubles as the not-found value, so a match on the first tab leads to a new
            // tab being added instead of reselecting it.
            if (tabIndex > 0) //Found
            {
                TabOperationControl.SelectedIndex = tabIndex;
                itemDetails = (TabOperationControl.Items[tabIndex] as TabItem)?.Content as DeliveryTabItemDetails;
                itemDetails.UpdateParameter(message.RequestNo, message.ArchiveType, 0);
                return;
            }
            itemDetails = new DeliveryTabItemDetails();
            var detailsTab = new TabItem()
            {
                Content = itemDetails,
            };
            StackPanel stackPanel = new StackPanel
            {
                Name = message.RequestNo,
                Height = 12.0,
                Orientation = Orientation.Horizontal
            };
            TextBlock title = new TextBlock()
            {
                Text = message.RequestNo,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            stackPanel.Children.Add(title);
            Button closeButton = new Button { Content = "X", Width = 35, Height = 10, FontSize = 8.0, Background = Brushes.Transparent, BorderBrush = Brushes.Transparent, BorderThickness = new Thickness(0), HorizontalAlignment = HorizontalAlignment.Right };
            closeButton.Click += (sender, e) =>
            {
                // Looks up the owning TabControl at click time, so the tab removes itself from
                // whichever control hosts it.
                var tabControl = (TabControl)detailsTab.Parent!;
                tabControl.Items.Remove(detailsTab);
            };
            stackPanel.Children.Add(closeButton);
            detailsTab.Header = stackPanel;
            TabOperationControl.Items.Add(detailsTab);
            // Selects the tab just appended before its details are loaded.
            TabOperationControl.SelectedIndex = TabOperationControl.Items.Count - 1;
            itemDetails.UpdateParameter(message.RequestNo, message.ArchiveType, 0);
        }
        private void OnLoaded(object? sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as ReceiveOperationViewModel;
            // Nothing is sent or set up unless the DataContext is a ReceiveOperationViewModel.
            // OnUnLoaded sends the matching remove message for the same station group.
            if (viewModel is not null)
            {
                NApp.SendMessage(MessageType.DELIVERY_ADD_ADMIN_USER_SESSION_TO_STATION_GROUP, new StationGroupIdRequest(viewModel.StationGroupId));
                viewModel.Register(this);
                ReceiveOperationStationStatus.SetCurrentStationGroup(viewModel.StationGroupId);
                this.ReceivePalletOperation.SetCurrentStationGroup(viewModel.StationGroupId);
            }
        }
    }
}
