/*
 * Declares completion callbacks for Facebook init, login, share and invite, plus action kinds,
 * with Idle as the zero default.
 */
namespace PriroNix.Social
{
	public delegate void OnFBInitComplete (bool result);
	public delegate void OnFBLoginComplete (bool result,string fbId);
	public delegate void OnFBShareComplete (bool result);
	public delegate void OnFBInviteComplete (bool result,int count);

	public enum FBActionType
	{
		Idle,
		Login,
		Share,
		InviteAppRequest,
	}
}
