/// <summary>
/// The app versions the config servers report as supported for one platform.
/// </summary>
public class AppVersions
{
}
