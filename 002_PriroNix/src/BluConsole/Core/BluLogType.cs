namespace BluConsole.Core
{
	public enum BluLogType // Used for filtering
	{
		/// <summary>
		/// Each type is its own bit, so the mask Normal | Error is 5.
		/// </summary>
		Normal = 1 << 0, // 1 << 0 = 0001, 1 << 1 = 0010, so on
		Warning = 1 << 1,
		Error = 1 << 2,
	}
}
