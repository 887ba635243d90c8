/*
 * Shows a station screen for receiving pallets: it lays out bin buttons and reflects pause states,
 * all driven by messages from MApp. The constructor attaches a view model that refers back to this
 * control, then registers the message handlers. Both pause buttons show a loading state from
 * Loaded until a pause-status message arrives. Bin buttons are rebuilt on each bin-list message.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Input;
using Ursa.Controls;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Core;
using WmsStationUI.ViewModels.Operation;

namespace WmsStationUI.Pages.Operation;

public partial class ReceivePalletOperation : UserControl
{
    private int _currentStationGroup;

    public ReceivePalletOperation()
    {
        InitializeComponent();
        DataContext = new ReceivePalletOperationViewModel
        {
            Control = this
        };
        MApp.RegisterUI<OperationOrderPauseStatus>(this, OperationOrderPauseStatusToOperation);
        MApp.RegisterUI<DeliveryOperationStationBins>(this, DeliveryOperationStationBins_Event);
        Loaded += LoadedEvent;
        MApp.Register<PauseStatus>(this, PauseStatus_handler);
    }

    private void PauseStatus_handler(UserControl recipient, PauseStatus message)
    {
        // A value of zero means a request is still pending, so both buttons show loading. Any
        // other value clears it.
        PauseButton.IsLoading = message.IsNotLoading == 0;
        OrderPauseButton.IsLoading = message.IsNotLoading == 0;
    }

    private void DeliveryOperationStationBins_Event(UserControl recipient, DeliveryOperationStationBins message)
    {
        // Buttons from the previous message are dropped so bins never pile up.
        BinListPanel.Children.Clear();

        foreach (var item in message.StationBins)
        {
            var iconButton = new IconButton
            {
                Content = $"{ResLanguage.Bin.ToUpper()} {item}",

                Command = new RelayCommand(() =>
                {
                    // Only the bin matching the assigned picking location reacts to a click. Other
                    // bins are shown but their command does nothing.
                    if (item == message.InfoResult.DeliveryItemAssignPicking.BinLocation)
                    {
                        MApp.Send(new DeliveryOperationBinClick(item));
                    }
                }),
                FontSize = 32,
                IconPlacement = Ursa.Common.Position.Left,
                IsLoading = false
            };

            var binIcon = new PathIcon();
            binIcon.Bind(PathIcon.DataProperty, Resources.GetResourceObservable("BinIcon2"));
            binIcon.Width = 32;
            binIcon.Height = 32;
            iconButton.Icon = binIcon;

            if (item == message.InfoResult.DeliveryItemAssignPicking.BinLocation)
            {
                // BinColor is parsed as "r,g,b", so "200,30,30" gives an opaque brush with alpha
                // 255. Fewer than three parts, or a part outside 0–255, makes the lookup or
                // Convert.ToByte throw.
                var rgb = message.InfoResult.DeliveryItemAssignPicking.BinColor.Split(",");
                iconButton.Background =
                    new SolidColorBrush(new Color(
                        255, Convert.ToByte(rgb[0]),
                        Convert.ToByte(rgb[1]),
                        Convert.ToByte(rgb[2])
                    ));
                iconButton.Foreground = Brushes.Yellow;
            }

            BinListPanel.Children.Add(iconButton);
        }
    }

    private void LoadedEvent(object? sender, RoutedEventArgs args)
    {
        OrderPauseButton.IsLoading = true;
        PauseButton.IsLoading = true;
    }

    private void OperationOrderPauseStatusToOperation
        (UserControl recipient, OperationOrderPauseStatus message)
    {
        // Zero shows Chartreuse and any other status shows Green. The pause button below follows
        // the same rule.
        if (message.OrderStatus == 0)
            OrderPauseButton.Background = Brushes.Chartreuse;
        else
            OrderPauseButton.Background = Brushes.Green;

        if (message.PauseStatus == 0)
            PauseButton.Background = Brushes.Chartreuse;
        else
            PauseButton.Background = Brushes.Green;
        OrderPauseButton.IsLoading = false;
        PauseButton.IsLoading = false;
    }

    /// <summary>
    /// This stays 0 until SetCurrentStationGroup is called.
    /// </summary>
    public int CurrentStationGroupID
    {
        get { return _currentStationGroup; }
    }

    public void SetCurrentStationGroup(int stationGroup)
    {
        _currentStationGroup = stationGroup;
    }
}
