/*
 * Two notification kinds valued 1 and 2, plus a Count of 3.
 */
namespace Game
{
    public enum LocalNotificationType
    {
        Type_1 = 1,
        Type_2 = 2,

        LocalNotificationType_Count = 3
    }
}
