/*
 * Runs a pallet-picking station view: it creates its view model, then updates the pause buttons
 * and the bin list from incoming messages. Both pause buttons go into a loading state when the
 * control loads. They leave it when an OperationOrderPauseStatus arrives, or when a PauseStatus
 * arrives with a nonzero IsNotLoading. Each bin message rebuilds the bin buttons, and only the
 * currently assigned bin sends a click message. The station group ID is stored here for callers to
 * set and read.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm.Messaging;
using System;
using WmsStationUI.ViewModels.Operation;
using WmsLocalization.Assets;
using WmsCircle.Messaging;
using CommunityToolkit.Mvvm.Input;
using WmsStationUI.Views;
using WmsServer.Core;

namespace WmsStationUI.Pages.Operation;

public partial class PickPalletOperation : UserControl
{
    private int _currentStationGroup;
    public PickPalletOperation()
    {

        InitializeComponent();
        this.DataContext = new PickPalletOperationViewModel() { Control = this };
        MApp.RegisterUI<OperationOrderPauseStatus>(this, OperationOrderPauseStatusToOperation);
        MApp.RegisterUI<DeliveryOperationStationBins>(this, DeliveryOperationStationBins_Event);
        this.Loaded += LoadedEvent;
        MApp.Register<PauseStatus>(this, PauseStatus_handler);
    }

    private void PauseStatus_handler(UserControl recipient, PauseStatus message)
    {
        // A zero IsNotLoading puts both buttons into the loading state, and any other value takes
        // them out of it.
        if(message.IsNotLoading == 0)
        {
            PauseButton.IsLoading = true;
            OrderPauseButton.IsLoading = true;
        }
        else
        {
            PauseButton.IsLoading = false;
            OrderPauseButton.IsLoading = false;
        }
            
    }

    private void DeliveryOperationStationBins_Event(UserControl recipient, DeliveryOperationStationBins message)
    {
        // Clearing first stops buttons from an earlier message from piling up.
        BinListPanel.Children.Clear();
        foreach (var bin in message.StationBins)
        {
            // The lambda captures bin and message, so a click is checked against the assignment
            // that built this button, and clicks on other bins do nothing.
            var binButton = new Ursa.Controls.IconButton { Content = $"{WmsLocalization.Assets.ResLanguage.Bin.ToUpper()} {bin}", Command = new RelayCommand(() => { if (bin == message.InfoResult.DeliveryItemAssignPicking.BinLocation) { MApp.Send(new DeliveryOperationBinClick(bin)); } }), FontSize = 32, IconPlacement = Ursa.Common.Position.Left, IsLoading = false };
            var binIcon = new PathIcon() { Width = 32, Height = 32 };
            binIcon.Bind(PathIcon.DataProperty, this.Resources.GetResourceObservable("BinIcon2"));
            binButton.Icon = binIcon;
            if (bin == message.InfoResult.DeliveryItemAssignPicking.BinLocation)
            {
                // BinColor is read as "r,g,b", so "0,128,255" gives bytes 0, 128 and 255. A part
                // above 255 or a non-numeric part makes Convert.ToByte throw, and fewer than three
                // parts fails on indexing.
                string[] rgb = message.InfoResult.DeliveryItemAssignPicking.BinColor.Split(",");
                binButton.Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(rgb[0]), Convert.ToByte(rgb[1]), Convert.ToByte(rgb[2])));
                binButton.Foreground = Brushes.Yellow;
            }

            BinListPanel.Children.Add(binButton);
        }
    }


    private void LoadedEvent(object? sender, RoutedEventArgs args)
    {
        OrderPauseButton.IsLoading = true;
        PauseButton.IsLoading = true;
    }

    private void OperationOrderPauseStatusToOperation(UserControl recipient, OperationOrderPauseStatus message)
    {
        // Zero gives Chartreuse and any other value gives Green, and PauseStatus below uses the
        // same mapping.
        if (message.OrderStatus == 0)
        {
            OrderPauseButton.Background = Brushes.Chartreuse;
        }
        else
        {
            OrderPauseButton.Background = Brushes.Green;
        }

        if (message.PauseStatus == 0)
        {
            PauseButton.Background = Brushes.Chartreuse;
        }
        else
        {
            PauseButton.Background = Brushes.Green;
        }

        OrderPauseButton.IsLoading = false;
        PauseButton.IsLoading = false;
    }

    public int CurrentStationGroupID
    {
        get { return _currentStationGroup; }
    }


    public void SetCurrentStationGroup(int stationGroup)
    {
        _currentStationGroup = stationGroup;

    }
}
