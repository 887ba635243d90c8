/*
 * Result of a device application: a code and a description.
 */
using System;
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Login
{
    public class DeviceApplyResult
    {
        public int ResultCode { get; set; }
        public String Desc { get; set; }
    }
}
