/*
 * Holds the page shown in the main content area and switches it when a menu key arrives as a
 * string message. Keys map to page view models built by AddNavViewModelDictionary, which runs on
 * load and again when a MenuStatusUpdate with StatusFlag 1 arrives. On load it then opens the menu
 * with the lowest MenuSort. A fixed theme list is also offered, and a selected theme is applied to
 * the application, saved and announced.
 */
using System.Collections.ObjectModel;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using NLog;
using Semi.Avalonia;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Config;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.ViewModels.Home;
using WmsStationUI.ViewModels.Operation;
using WmsStationUI.ViewModels.Order;
using WmsStationUI.ViewModels.OrderUnAssign;
using WmsStationUI.ViewModels.Setting;
using WmsStationUI.ViewModels.System;
using WmsStationUI.ViewModels.Transport;

namespace WmsStationUI.ViewModels;

public partial class MainViewViewModel : ViewModelBase
{
    private object? _content;

    /// <summary>
    /// Bound to the content area. Each navigation sets it to the view model instance stored under
    /// the key.
    /// </summary>
    public object? Content
    {
        get => _content;
        set => SetProperty(ref _content, value);
    }

    public MenuViewModel Menus { get; set; } = new();
    /// <summary>
    /// Keys are menu keys and must match MenuKey exactly; OnNavigation ignores a missing key.
    /// </summary>
    private readonly Dictionary<string, object?> _navViewModelDictionary;
    [ObservableProperty] private ThemeItem? _selectedTheme;
    /// <summary>
    /// Set true when a MenuStatusUpdate with StatusFlag 1 rebuilds the pages.
    /// </summary>
    [ObservableProperty] private bool _isCollapsed;
    
    /// <summary>
    /// Names are what SaveTheme stores. The constructor picks the first entry whose variant equals
    /// the application's current one, or null if none matches.
    /// </summary>
    public ObservableCollection<ThemeItem> Themes { get;} = new()
    {
        new ThemeItem("Default", ThemeVariant.Default),
        new ThemeItem("Light", ThemeVariant.Light),
        new ThemeItem("Dark", ThemeVariant.Dark),
        new ThemeItem("Aquatic", SemiTheme.Aquatic),
        new ThemeItem("Desert", SemiTheme.Desert),
        new ThemeItem("Dusk", SemiTheme.Dusk),
        new ThemeItem("NightSky", SemiTheme.NightSky),
    };

    public MainViewViewModel()
    {
        _navViewModelDictionary = new Dictionary<string, object?>();
        // The picker shows the theme in use; the field is set so nothing is applied, saved or toasted.
        _selectedTheme = Themes.FirstOrDefault(t => t.Theme == Avalonia.Application.Current?.RequestedThemeVariant);
        // Every string sent on the default WeakReferenceMessenger is treated as a menu key. The
        // messenger holds this recipient weakly.
        WeakReferenceMessenger.Default.Register<MainViewViewModel, string>(this, OnNavigation);
        MApp.Register<MenuStatusUpdate>(this, MenuStatusUpdate_Handler);
    }

    private void OnNavigation(MainViewViewModel vm, string key)
    {
        if (_navViewModelDictionary.TryGetValue(key, out var viewModel))
        {
            Content = viewModel;
        }
        else
        {
            // A key with no page leaves Content unchanged.
            Logger.Warn("No page for menu key {0}", key);
        }
    }

    public override void OnLoaded()
    {
        base.OnLoaded();
        // The dictionary must be filled before the first navigation, or the lookup finds nothing.
        AddNavViewModelDictionary();
        LoadOnNavigation();
    }

    private void LoadOnNavigation()
    {
        // With no menus, Content stays null until a navigation message arrives.
        if (UApp.Menus == null || UApp.Menus.Count == 0) return;
        // OrderBy is stable, so among menus with equal MenuSort the first in dictionary order
        // wins.
        var menu = UApp.Menus.Values.OrderBy(p=>p.MenuSort).First();
        OnNavigation(this, menu.MenuKey);
    }

    
    private void AddNavViewModelDictionary()
    {
        // Cleared first because Add throws on an existing key. Rebuilding makes new view model
        // instances, so Content keeps the old instance until the next navigation.
        _navViewModelDictionary.Clear();
        _navViewModelDictionary.Add("My Desktop", new StationGroupDesktopViewModel());
        _navViewModelDictionary.Add("System", new SystemAboutViewModel());
        _navViewModelDictionary.Add("TransportModeOperation", new TransportModeOperationViewModel());
        var deliveryGroups = UApp.GetStationGroups(OrderType.DELIVERY);
        // With no delivery groups, one page is stored under the plain key. Otherwise each group
        // gets a page under a suffixed key: group 7 gives DeliveryOperation-7, and the plain key
        // is absent. Two groups with the same ID would make Add throw.
        if (deliveryGroups.Count == 0)
        {
            _navViewModelDictionary.Add("DeliveryOperation", new DeliveryOperationViewModel());
        }
        else
        {
            foreach (var deliveryGroup in deliveryGroups)
            {
                _navViewModelDictionary.Add($"DeliveryOperation-{deliveryGroup.StationGroupID}",
                    new DeliveryOperationViewModel(deliveryGroup.StationGroupID));
            }
        }
        
        var receiveGroups = UApp.GetStationGroups(OrderType.RECEIVE);
        // Receive groups follow the same rule of one plain key or one key per group.
        if (receiveGroups.Count == 0)
        {
            _navViewModelDictionary.Add("ReceiveOperation", new ReceiveOperationViewModel());
        }
        else
        {
            foreach (var receiveGroup in receiveGroups)
            {
                _navViewModelDictionary.Add($"ReceiveOperation-{receiveGroup.StationGroupID}",
                    new ReceiveOperationViewModel(receiveGroup.StationGroupID));
            }
        }
        _navViewModelDictionary.Add("SettingPrint", new SettingPrintViewModel());
        _navViewModelDictionary.Add("PrinterTemplate", new PrinterTemplateViewModel());
        _navViewModelDictionary.Add("DeliveryList", new DeliveryListViewModel());
        _navViewModelDictionary.Add("DeliveryItem", new DeliveryItemDetailsViewModel());
        _navViewModelDictionary.Add("ReceiveList", new ReceiveListViewModel());
        _navViewModelDictionary.Add("ReceiveItem", new ReceiveItemDetailsViewModel());
        _navViewModelDictionary.Add("UnAssignDeliveryList", new DeliveryUnAssignListViewModel());
        _navViewModelDictionary.Add("UnAssignDeliveryItem", new DeliveryUnAssignItemDetailsViewModel());
        _navViewModelDictionary.Add("UnAssignReceieList", new ReceiveUnAssignListViewModel());
        _navViewModelDictionary.Add("UnAssignReceiveItem", new ReceiveUnAssignItemDetailsViewModel());
    }
    private static readonly ILogger Logger= LogManager.GetCurrentClassLogger();

    partial void OnSelectedThemeChanged(ThemeItem? oldValue, ThemeItem? newValue)
    {
        // A null selection is ignored. Without a current Application, nothing is applied, saved or
        // shown.
        if (newValue == null) return;
        if(Avalonia.Application.Current!=null)
        {   
            Avalonia.Application.Current.RequestedThemeVariant = newValue.Theme;
            ConfigUtils.SaveTheme(newValue.Name);
            Logger.Info("Theme changed to {0}", newValue.Name);
            ToastUtils.ShowSuccess(string.Format(ResLanguage.ThemeChanged,newValue.Name));
        }
    }
    
    private void MenuStatusUpdate_Handler(ObservableObject recipient, MenuStatusUpdate message)
    {
        // Only StatusFlag 1 acts. It collapses the menu and rebuilds the pages, so the per-group
        // keys follow the current station groups.
        if (message.StatusFlag == 1)
        {
            IsCollapsed = true;
            AddNavViewModelDictionary();
        }
    }
}
/// <summary>
/// Pairs a display and saved name with the Avalonia theme variant it applies.
/// </summary>
public class ThemeItem
{
    public ThemeItem(string name, ThemeVariant theme)
    {
        Name = name;
        Theme = theme;
    }

    public string Name { get; set; }
    public ThemeVariant Theme { get; set; }
}
