using System;
using WmsCircle.Config;

namespace WmsCircle.DataPack.Login
{
    /// <summary>
    /// Parameterless constructor leaves StationGroupId at zero instead of reading SystemConfig.
    /// </summary>
    public class LoginRequest
    {
        public LoginRequest()
        {

        }

        /// <summary>
        /// 用户卡号登录
        /// </summary>
        /// <param name="card"></param>
        public LoginRequest(String card)
        {
            // Card login; UserName and PassWord stay null.
            Card = card;
            StationGroupId = SystemConfig.GroupId;
        }

        /// <summary>
        /// 用户名，密码登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        public LoginRequest(String userName, String passWord)
        {
            // Password login; Card stays null. Both forms take the group from SystemConfig.
            UserName = userName;
            PassWord = passWord;
            StationGroupId = SystemConfig.GroupId;
        }
        /// <summary>
        /// 设备类型
        /// </summary>
        public int DeviceTypeId { get; set; }

        /// <summary>
        /// 设备组Id,用于区分设备组
        /// </summary>
        public int StationGroupId { get; set; }
        /// <summary>
        /// 算按照的工种
        /// </summary>
        public int WorkTypeId { get; set; }
        /// <summary>
        /// 设备Id
        /// </summary>
        public String DeviceId { get; set; }

        public String UserName { get; set; }
        public String PassWord { get; set; }

        /// <summary>
        /// 当前UI版本号
        /// </summary>
        public long UiVersion { get; set; }

        /// <summary>
        /// Set by card login only.
        /// </summary>
        public String Card { get; set; }

        /// <summary>
        /// 如果出现rehavior错误，require多次登陆，就强制登陆
        /// </summary>
        public int Force { get; set; }
    }
}
