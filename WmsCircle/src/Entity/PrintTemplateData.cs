/*
 * Print template extended with its layout components keyed by string; each component has text or a
 * binding, size, position, colour and font size.
 */
using WmsCircle.DataPack.System;

namespace WmsCircle.Entity;

public class PrintTemplateData : PrintTemplateItem
{
    /// <summary>
    /// Starts null, because no initializer creates the dictionary.
    /// </summary>
    public Dictionary<string,PrintTemplateComponentData> Components  { get; set; }
}

public class PrintTemplateComponentData
{
    public string ComponentName  { get; set; }
    public string Name  { get; set; }
    public string Text  { get; set; }
    public string Bind  { get; set; }
    public double Width  { get; set; }
    public double Height { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    
    public string Color { get; set; }
    
    public int FontSize { get; set; }
    
}
