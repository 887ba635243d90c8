/*
 * Platform print contract: lists local printer names and network printers, prints a bitmap or PDF
 * file to a named printer, and hands out network and Bluetooth discovery objects. The bitmap is
 * typed as object, so its image type is left to the implementation.
 */
using System.Collections.Generic;
using WmsCircle.Entity;

namespace WmsCircle.Server
{
    public interface IWmsPrintService
    {
        /**
         * 获取本地打印机列表
         */
        List<string> GetLocalPrinterList();
        
        /**
         * 获取局域网打印机列表
         */
        List<PrinterItem> GetNetworkPrinterList();

        //LOCAL
        void PrintBitmap(object bitmap,string printerName);
        
        void PrintPdf(string filePath,string printerName);

        IDiscoveredNetworkPrinter GetDiscoveredNetworkPrinter();
        IDiscoveredBluetoothPrinter GetDiscoveredBluetoothPrinter();
    }
}
