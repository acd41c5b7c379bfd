/// <summary>
/// Supported app versions per platform, read from the verify config.
/// </summary>
public class PlatfromCollection
{
    public AppVersions Android;
}
