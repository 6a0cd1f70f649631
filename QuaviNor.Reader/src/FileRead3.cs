using QuaviNor.Win32;


namespace QuaviNor
{
	/// <summary>
	/// Adds nothing; another distinct type over FileRead1.
	/// </summary>
	public class FileRead3 : FileRead1
	{
	}
} // end namespace QuaviNor
