/*
 * Holds a server's URL and ControlURL as two public string fields.
 */
namespace Shared.SimpleControl
{   
	/// <summary>
	/// Rading服务器地址
	/// </summary>
	public class DLNAServer
	{
       public string URL;
       public string ControlURL;
	}
}
