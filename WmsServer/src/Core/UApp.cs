/*
 * Holds application-wide state in static fields. NApp's message handlers write the heartbeat, user
 * configs, layer colors and operation status here, and other code reads these along with menus,
 * task statuses, station groups and print templates. The helpers look up or rebuild these
 * collections, publish navigation requests through MApp, and pass print template and rack type
 * queries to WmsConfig.
 */
using System.Collections.Generic;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Login;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;
using WmsCircle.DataPack.System;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsCircle.Config;

namespace WmsServer.Core;

public static class UApp
{
    public static MenuType CurrentMenuType = MenuType.NONE;
    public static Heartbeat Heartbeat = new Heartbeat();
    public static LoginResult LoginResult = new LoginResult();
    /// <summary>
    /// Fields without an initializer stay null until something assigns them.
    /// </summary>
    public static LoginRequest LoginRequest;
    public static OperationStatusResult OperationStatusResult;
    public static List<PodLayoutLayersColor> PodLayoutLayersColors;
    public static List<UserConfig> UserConfigs;
    public static Dictionary<int, Menu> Menus;
    public static Dictionary<int, WmsCircle.Entity.TaskStatus> TaskStatusMap = new Dictionary<int, WmsCircle.Entity.TaskStatus>();
    public static Dictionary<int, List<StationGroup>?>? StationGroups;
    public static List<DeliveryType>? DeliveryTypes;
    public static Dictionary<OrderType, TaskTypeDefaultPrintTemplate> PrintTemplateMap = new();


    public static List<string> GetTaskStatus()
    {
        var list = new List<string>();
        // The order follows the dictionary's enumeration of its values.
        foreach (var taskStatus in TaskStatusMap.Values)
        {
            list.Add(taskStatus.Status);
        }

        return list;
    }

    public static List<StationGroup> GetStationGroups(OrderType orderType)
    {
        // Looks up by the enum's integer value and returns the stored list itself, so a caller
        // that changes it changes the shared state. A missing map or key yields a new empty list.
        if (StationGroups != null && StationGroups.TryGetValue((int)orderType, out var list))
        {
            return list;
        }

        return new List<StationGroup>();
    }

    
    /// <summary>
    /// Keys each default template by the order type its task type names.
    /// </summary>
    public static void SetPrintTemplates(List<TaskTypeDefaultPrintTemplate> templates)
    {
        // Replaces the map rather than merging, so types missing from the new list lose their
        // template. Names that don't parse as OrderType are skipped, and for duplicates the later
        // template wins. Enum.TryParse also accepts numeric strings, so "2" maps to the value 2.
        PrintTemplateMap = new Dictionary<OrderType, TaskTypeDefaultPrintTemplate>();
        foreach (var template in templates)
        {
            if (Enum.TryParse<OrderType>(template.TaskType, out var orderType))
            {
                PrintTemplateMap[orderType] = template;
            }
        }
    }

    public static void NavUserControl(UserControlView userControlView,object? data =null)
    {
        // Navigation is only published as a message; data defaults to null.
        MApp.Send(new NavUserControl(userControlView,data));
    }
    
    public static string GetDeliveryPrintTemplate()
    {
        return WmsConfig.GetDeliveryPrintTemplate();
    }

    public static string GetReceivePrintTemplate()
    {
        return WmsConfig.GetReceivePrintTemplate();
    }

    public static string GetCycleCountPrintTemplate()
    {
        return WmsConfig.GetCycleCountPrintTemplate();
    }

    public static int GetProdBasicTypesOfRack()
    {
        return WmsConfig.GetProdBasicTypesOfRack();
    }
}
