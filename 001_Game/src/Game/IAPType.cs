namespace Game
{
    public enum IAPType
    {
        //Must be in order
        IAPType1 = 0,
        IAPType2 = 1,
        IAPType3 = 2,

        /// <summary>
        /// IAPTypeCount must equal the tier count. A new tier goes before it with the next value,
        /// and the count rises by one.
        /// </summary>
        IAPTypeCount = 3,
    }
}
