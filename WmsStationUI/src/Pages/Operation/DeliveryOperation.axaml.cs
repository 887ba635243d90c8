/*
 * Hosts the delivery operation tabs for a station group. On load it sends a message adding the
 * admin session to the view model's station group, registers with the view model and passes the
 * group id to the status and pallet views. On unload it sends the matching removal message. Each
 * DeliveryPickingItemDesc message opens or reuses a closable tab keyed by its request number, then
 * loads that request into the tab's DeliveryTabItemDetails.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Messaging;
using WmsCircle.DataPack;
using WmsCircle.Messaging;
using WmsServer.Core;
using WmsStationUI.Pages.Order;
using WmsStationUI.ViewModels.Operation;

namespace WmsStationUI.Pages.Operation;

public partial class DeliveryOperation : UserControl
{
    /// <summary>
    /// Details control of the tab most recently opened or reused by the message handler.
    /// </summary>
    private DeliveryTabItemDetails itemDetails;

    public DeliveryOperation()
    {
        InitializeComponent();
        // Registered in the constructor rather than on load, so the handler runs for each
        // DeliveryPickingItemDesc message from construction on.
        MApp.Register<DeliveryPickingItemDesc>(this, DeliveryPickingItemDesc_handler);
        Loaded += OnLoaded;
        Unloaded += OnUnLoaded;
    }
    private void OnUnLoaded(object? sender, RoutedEventArgs e)
    {
        if (DataContext is DeliveryOperationViewModel viewModel)
        {
            // Counterpart of the add message in OnLoaded; nothing is sent when the DataContext is
            // not a DeliveryOperationViewModel.
            NApp.SendMessage(MessageType.DELIVERY_REMOVE_ADMIN_USER_SESSION_TO_STATION_GROUP, new StationGroupIdRequest(viewModel.StationGroupId));
        }
    }
    private void DeliveryPickingItemDesc_handler(UserControl recipient, DeliveryPickingItemDesc message)
    {
        int tabIndex = 0;
        // Finds an existing tab by matching its StackPanel header Name, which is set to the
        // request number when the tab is created below.
        for (int index = 0; index < TabOperationControl.Items.Count; index++)
        {
            TabItem item = TabOperationControl.Items[index] as TabItem;
            if (item.Header is StackPanel && (item.Header as StackPanel).Name == message.RequestNo)
            {
                tabIndex = index;
                break;
            }
        }
        // A match at index 0 is handled like no match, so a new tab is added in that case.
        if (tabIndex > 0)
        {
            TabOperationControl.SelectedIndex = tabIndex;
            itemDetails = (TabOperationControl.Items[tabIndex] as TabItem).Content as DeliveryTabItemDetails;
            itemDetails.UpdateParameter(message.RequestNo, message.ArchiveType,0);
        }
        else
        {
            itemDetails = new DeliveryTabItemDetails();
            TabItem detailsTab = new TabItem { Content = itemDetails };

            // The header's Name carries the request number so the search above can find this tab
            // again.
            StackPanel header = new StackPanel { Name = message.RequestNo, Height = 12, Orientation = Orientation.Horizontal };
            var title = new TextBlock
            {
                Text = message.RequestNo,
                Margin = new Avalonia.Thickness(0, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            header.Children.Add(title);
            var close = new Button
            {
                Content = "X",
                Width = 35,
                Height = 10,
                FontSize = 8,
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Avalonia.Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // Removes the tab through its parent TabControl, so a later message for the same
            // request builds a fresh tab.
            close.Click += (sender, e) =>
            {
                (detailsTab.Parent as TabControl).Items.Remove(detailsTab);
            };
            header.Children.Add(close);
            detailsTab.Header = header;
            TabOperationControl.Items.Add(detailsTab);
            // Selects the tab just appended at the end.
            TabOperationControl.SelectedIndex = TabOperationControl.Items.Count - 1;
            itemDetails.UpdateParameter(message.RequestNo, message.ArchiveType,0);
        }
    }
    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
        if (DataContext is DeliveryOperationViewModel viewModel)
        {
            NApp.SendMessage(MessageType.DELIVERY_ADD_ADMIN_USER_SESSION_TO_STATION_GROUP, new StationGroupIdRequest(viewModel.StationGroupId));
            // Runs on every load, not just the first.
            viewModel.Register(this);
            DeliveryOperationStationStatus.SetCurrentStationGroup(viewModel.StationGroupId);
            DeliveryPalletOperation.SetCurrentStationGroup(viewModel.StationGroupId);
        }
    }
}
