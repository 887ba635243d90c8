/*
 * Builds a station-group dashboard entirely in code, with no XAML loading. The constructor calls
 * BuildContent, which registers local styles and then nests a scroll viewer, a vertical page
 * panel, four info group boxes, four stat cards, a shortcut strip and two lists. Nearly every
 * displayed value is a Binding with no explicit source, so it resolves against the inherited
 * DataContext. OnAttachedToLogicalTree supplies a StationGroupDesktopViewModel when none is
 * present. Theme colors go through BindResource or BindResourceBrush, which follow a resource key
 * and turn Color resources into brushes via ToBrush; small static factory helpers build the
 * repeated rows, badges and cards.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Ursa.Common;
using Ursa.Controls;
using WmsLocalization.Assets;
using WmsStationUI.ViewModels.Home;

namespace WmsStationUI.Pages.Home;

/// <summary>
/// StationGroupDesktop - 工作站组合桌面视图
/// </summary>
public partial class StationGroupDesktop : UserControl
{
    /// <summary>
    /// Builds the whole visual tree at construction time, before any DataContext exists; the
    /// bindings simply stay unresolved until one is inherited or assigned on attach.
    /// </summary>
    public StationGroupDesktop()
    {
        BuildContent(this);
    }

    protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        // The base call runs first so the control is registered in the logical tree before
        // DataContext is inspected or replaced.
        base.OnAttachedToLogicalTree(e);
        // Keeps a DataContext that is already a StationGroupDesktopViewModel, whether inherited or
        // set locally. Anything else, including null or an unrelated inherited object, is
        // overridden by a fresh local instance. On a later re-attach the local value already
        // passes this check, so no second view model is created.
        if (DataContext is not StationGroupDesktopViewModel)
        {
            DataContext = new StationGroupDesktopViewModel();
        }
    }

    private static void BuildContent(StationGroupDesktop root)
    {
        // Styles added to root.Styles apply only to this control's descendants, so these margins
        // and card looks stay local to the dashboard.
        var badgeStyle = new Style(x => x.OfType<Badge>());
        badgeStyle.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(4)));
        root.Styles.Add(badgeStyle);

        var dualBadgeStyle = new Style(x => x.OfType<DualBadge>());
        dualBadgeStyle.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(3)));
        root.Styles.Add(dualBadgeStyle);

        // Border elements with the SectionCard class, which CreateSectionCard adds, get this look.
        // DynamicResourceExtension lets background and border follow theme resource changes.
        var sectionCardStyle = new Style(x => x.OfType<Border>().Class("SectionCard"));
        sectionCardStyle.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("SemiColorBackground0")));
        sectionCardStyle.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("SemiColorBorder")));
        sectionCardStyle.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(1)));
        sectionCardStyle.Setters.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(6)));
        sectionCardStyle.Setters.Add(new Setter(Decorator.PaddingProperty, new Thickness(10)));
        sectionCardStyle.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(4)));
        root.Styles.Add(sectionCardStyle);

        var sectionTitleStyle = new Style(x => x.OfType<TextBlock>().Class("SectionTitle"));
        sectionTitleStyle.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold));
        sectionTitleStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, 14d));
        root.Styles.Add(sectionTitleStyle);

        // Both scroll bars are Auto, so the fixed four-column grids stay reachable when the window
        // is smaller than the page.
        var scrollViewer = new ScrollViewer
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
        };
        root.Content = scrollViewer;

        // Every top-level block (banner, marquee, info grid, stat grid, shortcuts, bottom grid) is
        // appended here in order, which fixes their vertical order.
        var page = new StackPanel { Spacing = 20, Margin = new Thickness(30) };
        scrollViewer.Content = page;

        var banner = new Banner
        {
            Content = "Aesthetic revolution of productivity. Explore Ursa controls below.",
            Type = NotificationType.Information
        };
        banner.Classes.Add("Bordered");
        // Only the header comes from the view model (BannerHeader); the body text is fixed.
        banner.Bind(HeaderedContentControl.HeaderProperty, new Binding("BannerHeader"));
        page.Children.Add(banner);

        page.Children.Add(new Marquee
        {
            Height = 40,
            Speed = 40,
            Content = "This is a scrolling marquee text - Ursa.Avalonia UI Library"
        });

        // Four equal star columns; each group box below sets its own Grid.Column 0 to 3, and every
        // box after the first gets a 10 left margin as the gap.
        var infoGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*,*,*") };
        page.Children.Add(infoGrid);

        var stationGroupBox = CreateGroupBox(ResLanguage.StationGroup, new StackPanel
        {
            Spacing = 10,
            Children =
            {
                CreateRow(CreateCaption(ResLanguage.StationGroupId), CreateHighlightedValue("StationGroupId")),
                CreateRow(CreateCaption(ResLanguage.Station), CreateHighlightedValue("StationGroupId")),
                CreateRow(CreateCaption(ResLanguage.StationType), CreateValue("StationType", 15, FontWeight.Medium)),
                CreateRow(CreateCaption(ResLanguage.Status), CreateStateBadge("StatusColor", "OperationStatus"))
            }
        });
        Grid.SetColumn(stationGroupBox, 0);
        infoGrid.Children.Add(stationGroupBox);

        // The first row passes three children to CreateRow, putting a connection badge beside the
        // user name.
        var userBox = CreateGroupBox(ResLanguage.User, new StackPanel
        {
            Spacing = 10,
            Children =
            {
                CreateRow(CreateCaption(ResLanguage.UserName), CreateHighlightedValue("CurrentUserName"), CreateStateBadge("ServerConnectionColor", "ServerConnectionStatus")),
                CreateRow(CreateCaption(ResLanguage.Position), CreateValue("Position", 15, null)),
                CreateRow(CreateCaption(ResLanguage.LoginTime), CreateValue("LoginTime", 15, null)),
                CreateRow(CreateCaption(ResLanguage.DeviceId), CreateValue("DeviceId", 15, null))
            }
        });
        Grid.SetColumn(userBox, 1);
        userBox.Margin = new Thickness(10, 0, 0, 0);
        infoGrid.Children.Add(userBox);

        // Two horizontal rows of three badges each, all bound to the same ServerConnectionColor
        // and ServerConnectionStatus pair. Only the second and third badge in a row get a 10 left
        // margin, and the second row gets a 10 top margin.
        var serverBadges = new StackPanel
        {
            Orientation = Orientation.Vertical,
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Children =
                    {
                        CreateStateBadge("ServerConnectionColor", "ServerConnectionStatus"),
                        CreateStateBadge("ServerConnectionColor", "ServerConnectionStatus", new Thickness(10, 0, 0, 0)),
                        CreateStateBadge("ServerConnectionColor", "ServerConnectionStatus", new Thickness(10, 0, 0, 0))
                    }
                },
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 10, 0, 0),
                    Children =
                    {
                        CreateStateBadge("ServerConnectionColor", "ServerConnectionStatus"),
                        CreateStateBadge("ServerConnectionColor", "ServerConnectionStatus", new Thickness(10, 0, 0, 0)),
                        CreateStateBadge("ServerConnectionColor", "ServerConnectionStatus", new Thickness(10, 0, 0, 0))
                    }
                }
            }
        };

        // Captions here mix localized ResLanguage strings with literal text.
        var systemBox = CreateGroupBox(ResLanguage.SysStatus, new StackPanel
        {
            Spacing = 10,
            Children =
            {
                CreateRow(CreateCaption(ResLanguage.WmsServer), serverBadges),
                CreateRow(CreateCaption("MQ服务:"), CreateStateBadge("MqServiceColor", "MqServiceStatus")),
                CreateRow(CreateCaption("维护模式:"), CreateMaintenanceValue())
            }
        });
        Grid.SetColumn(systemBox, 2);
        systemBox.Margin = new Thickness(10, 0, 0, 0);
        infoGrid.Children.Add(systemBox);

        // The title's foreground goes through BindResource so a Color resource is turned into a
        // brush.
        var agvTitle = new TextBlock { Text = "AGV状态", FontSize = 16, FontWeight = FontWeight.Bold };
        BindResource(agvTitle, TextBlock.ForegroundProperty, "SemiGrey7Color");

        var agvBox = CreateGroupBox(ResLanguage.AgvStatus, new StackPanel
        {
            Spacing = 10,
            Children =
            {
                agvTitle,
                CreateRow(CreateCaption("IDES:"), CreateStateBadge("ServerConnectionColor", "ServerConnectionStatus")),
                CreateRow(CreateCaption("ERRORS:"), CreateStateBadge("MqServiceColor", "MqServiceStatus")),
                CreateRow(CreateCaption("充电中:"), CreateMaintenanceValue())
            }
        });
        Grid.SetColumn(agvBox, 3);
        agvBox.Margin = new Thickness(10, 0, 0, 0);
        infoGrid.Children.Add(agvBox);

        // CreateStatCard sets each card's column itself. Margins are 8 on inner edges and 0 on
        // outer ones, so adjacent cards are 16 apart (card 0 right 8 + card 1 left 8) while the
        // outer cards sit flush with the grid.
        var statGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*,*,*") };
        statGrid.Children.Add(CreateStatCard(0, new Thickness(0, 0, 8, 0), "UnAssignOrders", "SemiOrange6Color", "待处理订单", CreateBoundNote("UnAssignItems")));
        statGrid.Children.Add(CreateStatCard(1, new Thickness(8, 0, 8, 0), "PickingOrders", "SemiBlue6Color", "进行中订单", CreateBoundNote("PickingItems")));
        statGrid.Children.Add(CreateStatCard(2, new Thickness(8, 0, 8, 0), "CompletedOrders", "SemiGreen6Color", "今日已完成", CreateBoundNote("CompletedItems")));
        // The last card's note is literal text via CreateNote; the other three notes are bound via
        // CreateBoundNote.
        statGrid.Children.Add(CreateStatCard(3, new Thickness(8, 0, 0, 0), "TodayEfficiency", "SemiPurple6Color", "作业效率(%)", CreateNote("目标: 95%")));
        page.Children.Add(statGrid);

        // default gives a zero Thickness, so the first button has no left offset.
        var deliveryButton = CreateShortcut(ResLanguage.Delivery, default);
        // The theme is looked up in application resources. If Application.Current is null or the
        // resource is missing or not a ControlTheme, the as cast yields null and the button keeps
        // its default theme.
        deliveryButton.Theme = Application.Current?.FindResource("SolidIconButton") as ControlTheme;

        var shortcutBox = CreateGroupBox(ResLanguage.ShortCut, new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Children =
            {
                deliveryButton,
                CreateShortcut(ResLanguage.CycleCount, new Thickness(10, 0, 0, 0)),
                CreateShortcut(ResLanguage.Inventory, new Thickness(10, 0, 0, 0)),
                CreateShortcut(ResLanguage.Operation, new Thickness(10, 0, 0, 0)),
                CreateShortcut(ResLanguage.Logs, new Thickness(10, 0, 0, 0))
            }
        });
        page.Children.Add(shortcutBox);

        // "2*,*" gives the recent-operations card two thirds of the width and announcements one
        // third.
        var bottomGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("2*,*") };
        page.Children.Add(bottomGrid);

        var recentTitle = new TextBlock { Text = "最近作业记录", FontSize = 16, FontWeight = FontWeight.Bold };
        BindResource(recentTitle, TextBlock.ForegroundProperty, "SemiGrey7Color");

        var viewAllButton = new Button { Content = "查看全部" };
        // The command comes from ViewAllRecordsCommand on the DataContext.
        viewAllButton.Bind(Button.CommandProperty, new Binding("ViewAllRecordsCommand"));
        viewAllButton.Classes.Add("Small");
        viewAllButton.Classes.Add("Tertiary");

        // MaxHeight caps the list at 300 so long histories scroll inside the ListBox. The template
        // ignores its item argument and builds a fresh row; the row's bindings resolve against the
        // item because each container's DataContext is that item.
        var recentList = new ListBox
        {
            MaxHeight = 300,
            ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildRecentOperationRow())
        };
        // ItemsSource follows RecentOperations on the view model; replacing that collection or
        // raising its change notifications refreshes the list.
        recentList.Bind(ItemsControl.ItemsSourceProperty, new Binding("RecentOperations"));

        // Column 0 with a right margin of 10, matching the left margin of 10 on the announcement
        // card in column 1.
        var recentCard = CreateSectionCard(0, new Thickness(0, 0, 10, 0), new StackPanel
        {
            Spacing = 15,
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Children = { recentTitle, viewAllButton }
                },
                recentList
            }
        });
        bottomGrid.Children.Add(recentCard);

        var announcementTitle = new TextBlock { Text = "系统公告", FontSize = 16, FontWeight = FontWeight.Bold };
        BindResource(announcementTitle, TextBlock.ForegroundProperty, "SemiGrey7Color");

        // Same pattern as the recent list: capped height, and one card built per announcement
        // item, bound through the container's DataContext.
        var announcementList = new ListBox
        {
            MaxHeight = 300,
            ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildAnnouncementCard())
        };
        announcementList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Announcements"));

        var announcementCard = CreateSectionCard(1, new Thickness(10, 0, 0, 0), new StackPanel
        {
            Spacing = 15,
            Children = { announcementTitle, announcementList }
        });
        bottomGrid.Children.Add(announcementCard);
    }

    /// <summary>
    /// GetResourceObservable looks the key up from the element outward through its resource scopes
    /// and emits again when the resolved resource changes. ToBrush runs on each emitted value, so a
    /// Color resource such as SemiGrey7Color becomes a solid brush and the bound brush property
    /// stays valid.
    /// </summary>
    private static void BindResource(StyledElement element, AvaloniaProperty property, string key)
    {
        element.Bind(property, element.GetResourceObservable(key, ToBrush));
    }

    /// <summary>
    /// The header is a TextBlock rather than a plain string so it can carry the themed
    /// SemiColorSecondary foreground and semi-bold weight.
    /// </summary>
    private static UrsaGroupBox CreateGroupBox(string header, Control content)
    {
        var headerText = new TextBlock { FontWeight = FontWeight.SemiBold, Text = header };
        BindResource(headerText, TextBlock.ForegroundProperty, "SemiColorSecondary");

        return new UrsaGroupBox
        {
            BorderThickness = new Thickness(2),
            CornerRadius = new CornerRadius(6),
            HeaderSpacing = 6,
            Header = headerText,
            Content = content
        };
    }

    /// <summary>
    /// Accepts any number of controls and lays them out horizontally with 10 spacing; children are
    /// added in the order given.
    /// </summary>
    private static StackPanel CreateRow(params Control[] children)
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10 };
        row.Children.AddRange(children);
        return row;
    }

    private static TextBlock CreateCaption(string text)
    {
        var caption = new TextBlock { Text = text, FontSize = 14 };
        BindResource(caption, TextBlock.ForegroundProperty, "SemiGrey6Color");
        return caption;
    }

    /// <summary>
    /// A null fontWeight leaves FontWeight unset so the inherited or default weight applies; only a
    /// value replaces it. The text always comes from a binding on path.
    /// </summary>
    private static TextBlock CreateValue(string path, double fontSize, FontWeight? fontWeight)
    {
        var value = new TextBlock { FontSize = fontSize };
        if (fontWeight.HasValue)
        {
            value.FontWeight = fontWeight.Value;
        }
        value.Bind(TextBlock.TextProperty, new Binding(path));
        return value;
    }

    /// <summary>
    /// Bold 15-point value with the SemiBlue7Color theme foreground, used for identifiers and the
    /// user name.
    /// </summary>
    private static TextBlock CreateHighlightedValue(string path)
    {
        var value = CreateValue(path, 15, FontWeight.Bold);
        BindResource(value, TextBlock.ForegroundProperty, "SemiBlue7Color");
        return value;
    }

    /// <summary>
    /// The foreground is bound to MaintenanceColor on the view model, not to a theme key, so the
    /// view model decides the color; that value must be usable as a brush.
    /// </summary>
    private static TextBlock CreateMaintenanceValue()
    {
        var value = CreateValue("MaintenanceMode", 14, FontWeight.Medium);
        value.Bind(TextBlock.ForegroundProperty, new Binding("MaintenanceColor"));
        return value;
    }

    /// <summary>
    /// Omitting margin gives a zero Thickness. The text is always white, while the background is
    /// bound to colorPath, so the view model supplies the badge color and the bound value must
    /// convert to a brush.
    /// </summary>
    private static Border CreateStateBadge(string colorPath, string textPath, Thickness margin = default)
    {
        var text = new TextBlock
        {
            FontSize = 13,
            FontWeight = FontWeight.Medium,
            Foreground = Brushes.White
        };
        text.Bind(TextBlock.TextProperty, new Binding(textPath));

        var badge = new Border
        {
            Margin = margin,
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(8, 2),
            Child = text
        };
        badge.Bind(Border.BackgroundProperty, new Binding(colorPath));
        return badge;
    }

    /// <summary>
    /// Adding the SectionCard class picks up the card style registered in BuildContent. The column
    /// is an attached property and has effect only when the card is placed in a Grid.
    /// </summary>
    private static Border CreateSectionCard(int column, Thickness margin, Control child)
    {
        var card = new Border { Margin = margin, Child = child };
        card.Classes.Add("SectionCard");
        Grid.SetColumn(card, column);
        return card;
    }

    /// <summary>
    /// Builds a centered card: a 36-point bold bound value colored by the theme key valueColorKey,
    /// a 15-point grey caption, then the supplied note. The hand cursor is set on the whole card.
    /// </summary>
    private static Border CreateStatCard(int column, Thickness margin, string valuePath, string valueColorKey, string caption, TextBlock note)
    {
        var value = CreateValue(valuePath, 36, FontWeight.Bold);
        BindResource(value, TextBlock.ForegroundProperty, valueColorKey);
        value.HorizontalAlignment = HorizontalAlignment.Center;

        var captionText = new TextBlock { Text = caption, FontSize = 15 };
        BindResource(captionText, TextBlock.ForegroundProperty, "SemiGrey6Color");
        captionText.HorizontalAlignment = HorizontalAlignment.Center;

        var card = CreateSectionCard(column, margin, new StackPanel
        {
            Spacing = 8,
            HorizontalAlignment = HorizontalAlignment.Center,
            Children = { value, captionText, note }
        });
        card.Cursor = new Cursor(StandardCursorType.Hand);
        return card;
    }

    /// <summary>
    /// Bound counterpart of CreateNote: same 13-point size, SemiGrey5Color and centering, but the
    /// text comes from path.
    /// </summary>
    private static TextBlock CreateBoundNote(string path)
    {
        var note = CreateValue(path, 13, null);
        BindResource(note, TextBlock.ForegroundProperty, "SemiGrey5Color");
        note.HorizontalAlignment = HorizontalAlignment.Center;
        return note;
    }

    /// <summary>
    /// Literal-text counterpart of CreateBoundNote, used where the note does not come from the view
    /// model.
    /// </summary>
    private static TextBlock CreateNote(string text)
    {
        var note = new TextBlock { Text = text, FontSize = 13 };
        BindResource(note, TextBlock.ForegroundProperty, "SemiGrey5Color");
        note.HorizontalAlignment = HorizontalAlignment.Center;
        return note;
    }

    /// <summary>
    /// The icon is a 40-point text glyph placed left of the label via IconPlacement; IsLoading is
    /// set false so no loading indicator shows.
    /// </summary>
    private static IconButton CreateShortcut(string content, Thickness margin)
    {
        return new IconButton
        {
            Margin = margin,
            HorizontalAlignment = HorizontalAlignment.Left,
            IsLoading = false,
            IconPlacement = Position.Left,
            Content = content,
            Icon = new TextBlock
            {
                FontSize = 40,
                HorizontalAlignment = HorizontalAlignment.Center,
                Text = "🐼"
            }
        };
    }

    /// <summary>
    /// Builds one row whose bindings have no source, so they resolve against the inherited
    /// DataContext. That item must expose Description, Operator, Time, StatusColor and StatusText
    /// (a RecentOperationItem).
    /// </summary>
    private static Control BuildRecentOperationRow()
    {
        // Only a bottom border of 1 is drawn, acting as a divider between consecutive rows.
        var root = new Border
        {
            Padding = new Thickness(12, 8, 12, 8),
            BorderThickness = new Thickness(0, 0, 0, 1)
        };
        BindResourceBrush(root, Border.BorderBrushProperty, "SemiGrey2Color");

        // The description takes the remaining width; operator, time and status columns size to
        // their content.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto,Auto")
        };
        root.Child = grid;

        var descriptionText = new TextBlock
        {
            FontSize = 14,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(descriptionText, 0);
        descriptionText.Bind(TextBlock.TextProperty, new Binding("Description"));
        grid.Children.Add(descriptionText);

        var operatorText = new TextBlock
        {
            FontSize = 13,
            Margin = new Thickness(15, 0, 15, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(operatorText, 1);
        operatorText.Bind(TextBlock.TextProperty, new Binding("Operator"));
        BindResourceBrush(operatorText, TextBlock.ForegroundProperty, "SemiGrey6Color");
        grid.Children.Add(operatorText);

        var timeText = new TextBlock
        {
            FontSize = 13,
            Margin = new Thickness(15, 0, 15, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(timeText, 2);
        timeText.Bind(TextBlock.TextProperty, new Binding("Time"));
        BindResourceBrush(timeText, TextBlock.ForegroundProperty, "SemiGrey5Color");
        grid.Children.Add(timeText);

        // The badge background is bound to StatusColor on the item, while the text inside is fixed
        // white, matching CreateStateBadge.
        var statusBadge = new Border
        {
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(8, 2, 8, 2)
        };
        Grid.SetColumn(statusBadge, 3);
        statusBadge.Bind(Border.BackgroundProperty, new Binding("StatusColor"));
        grid.Children.Add(statusBadge);

        var statusText = new TextBlock
        {
            FontSize = 12,
            Foreground = new ImmutableSolidColorBrush(Colors.White)
        };
        statusText.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        statusBadge.Child = statusText;

        return root;
    }

    /// <summary>
    /// The card binds Title and Time on its DataContext (an AnnouncementItem).
    /// </summary>
    private static Control BuildAnnouncementCard()
    {
        // Same bottom-divider layout as the recent-operation row, with a hand cursor on the whole
        // card.
        var root = new Border
        {
            Padding = new Thickness(12, 8, 12, 8),
            BorderThickness = new Thickness(0, 0, 0, 1),
            Cursor = new Cursor(StandardCursorType.Hand)
        };
        BindResourceBrush(root, Border.BorderBrushProperty, "SemiGrey2Color");

        var panel = new StackPanel
        {
            Spacing = 5
        };
        root.Child = panel;

        // The title wraps, so long announcements grow in height instead of widening the one-third
        // column.
        var titleText = new TextBlock
        {
            FontSize = 14,
            FontWeight = FontWeight.Medium,
            TextWrapping = TextWrapping.Wrap
        };
        titleText.Bind(TextBlock.TextProperty, new Binding("Title"));
        panel.Children.Add(titleText);

        var timeText = new TextBlock
        {
            FontSize = 12
        };
        timeText.Bind(TextBlock.TextProperty, new Binding("Time"));
        BindResourceBrush(timeText, TextBlock.ForegroundProperty, "SemiGrey5Color");
        panel.Children.Add(timeText);

        return root;
    }

    /// <summary>
    /// Same mechanism as BindResource, taking a Control; used by the item templates, whose rows
    /// resolve resources from where they sit in the tree.
    /// </summary>
    private static void BindResourceBrush(Control target, AvaloniaProperty property, string resourceKey)
    {
        target.Bind(property, target.GetResourceObservable(resourceKey, ToBrush));
    }

    /// <summary>
    /// Converts a theme Color into an ImmutableSolidColorBrush, for example a Color resource to a
    /// brush of that color. Values that are not a Color, including an existing brush or null, pass
    /// through unchanged.
    /// </summary>
    private static object? ToBrush(object? value)
    {
        return value is Color color ? new ImmutableSolidColorBrush(color) : value;
    }
}
