/*
 * Holds a logged-in user's name and update time, both required by the only constructor.
 */
namespace WmsCircle.Entity;

public class LoginUserData
{
    public LoginUserData(string name, string updateTime)
    {
        Name = name;
        UpdateTime = updateTime;
    }

    public string Name { get; set; }
    public string UpdateTime { get; set; }
}
