using Avalonia.Controls;
using Avalonia.Controls.Templates;
using CommunityToolkit.Mvvm.ComponentModel;

namespace WmsStationUI.Converters;

/// <summary>
/// Maps a view model to a page by name, so that WmsStationUI.ViewModels.Stock.ListViewModel
/// resolves to WmsStationUI.Pages.Stock.List.
/// </summary>
public class ViewLocator : IDataTemplate
{
    public Control? Build(object? param)
    {
        if (param is null)
            return null;

        // The page name is the type name with "ViewModel" removed wherever it appears.
        var name = param.GetType().Name.Replace("ViewModel", "");
        var subNameSpacePath = param.GetType().FullName!
            .Replace("WmsStationUI.ViewModels.", "")
            .Replace(param.GetType().Name,"")   
            .Replace(".", "");
        var pageTypeName = "";
        if (string.IsNullOrEmpty(subNameSpacePath))
        {
             pageTypeName = "WmsStationUI.Pages." + name;
            
        }
        else
        {
             pageTypeName = "WmsStationUI.Pages." + subNameSpacePath + "."+name;
        }
        // Type.GetType with a bare name searches only the calling assembly and core library, so
        // pages must live in this assembly.
        var type = Type.GetType(pageTypeName);



        if (type != null)
        {
            return (Control)Activator.CreateInstance(type)!;
        }
        return new TextBlock { Text = "Not Found: " + name };
    }

    /// <summary>
    /// Accepts view models only, so plain content such as text keeps its own template; an unmapped
    /// view model shows the "Not Found" text.
    /// </summary>
    public bool Match(object? data)
    {
        return data is ObservableObject;
    }
}
