/// <summary>
/// The kinds of platform account a player logs in with.
/// </summary>
public class MUserAccount {

	public enum AccountType {
		LIVE,
		GPLUS
	}
}
