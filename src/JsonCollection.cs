/// <summary>
/// Data holder for a host address string and a port number.
/// </summary>
public class JsonCollection
{
    public string IPAdress;
    public int Port;
}
