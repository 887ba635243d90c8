/*
 * Login outcome: session token, result text and code, the user's id, name, nickname and role, and
 * two session ids.
 */
using System;
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Login
{
    public class LoginResult
    {
        public String Token { get; set; }
        /// <summary>
        /// Result holds text, while ResultCode holds the numeric outcome.
        /// </summary>
        public String Result { get; set; }
        public int ResultCode { get; set; }

        public int UserId { get; set; }

        public String UserName { get; set; }

        public String RoleName { get; set; }

        public int RoleGroupId { get; set; }

        public String UserNick { get; set; }

        public String OnlineSessionId { get; set; }
        /// <summary>
        /// 之前登陆的sessionid,如果不为空， 则表示之前有登陆过，之前的登陆需要退出
        /// </summary>
        public String SelfSessionId { get; set; }
    }
}
