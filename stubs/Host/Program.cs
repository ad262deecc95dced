// The host: plays Android's part for the app. Filled by the start issue.
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
