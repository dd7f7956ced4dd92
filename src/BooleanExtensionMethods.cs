public static class BooleanExtensionMethods
{

    /// <summary>
    /// Converts true to 1 and false to 0
    /// </summary>
    /// <param name="thisBool"></param>
    /// <returns></returns>
	public static int ToInt(this bool thisBool)
	{
		// Example: true gives 1, false gives 0.
		return thisBool ? 1 : 0;
	}
}
