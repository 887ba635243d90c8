/*
 * Holds the cached list of login users; SystemConfig.Register stores one instance.
 */
using System.Collections.Generic;
using WmsCircle.Entity;

namespace WmsCircle.Config
{
    public class AppCacheConfig
    {
        public List<LoginUserData> LoginUserList { get; set; }
    }
}
