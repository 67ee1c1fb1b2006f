/*
 * Promo code claim outcomes, with Success as zero and failures numbered 1 to 5.
 */
namespace PriroNix.Online.Inbox
{
    public enum ClaimPromoCodeResponseCode
    {
        Success,
        UserIdEmpty,
        PromoCodeEmpty,
        AlreadyClaimed,
        ReachedLimit,
        InvalidPromoCode,
    }
}
