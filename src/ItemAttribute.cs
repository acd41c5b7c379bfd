/// <summary>
/// Property attribute holding a default string, "None" unless one is passed.
/// </summary>
public class ItemAttribute : UnityEngine.PropertyAttribute
{
    public ItemAttribute()
    {
        DefaultValue = "None";
    }

    public ItemAttribute(string defaultValue)
    {
        DefaultValue = defaultValue;
    }

    public string DefaultValue;
}
