/// <summary>
/// Requires a single DoneParsing method with no arguments or result.
/// </summary>
public interface IJSONObject
{
	void DoneParsing();
}
