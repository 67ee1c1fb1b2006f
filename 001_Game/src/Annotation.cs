using System.Linq;

public static class Annotation
{
    // Units, thousands, millions, billions, trillions, quadrillions, then the letter pairs of
    // TextUtility ("AA", "BB", ...), enough for every power of 1000 that a double reaches.
    public static readonly string[] SUFFIX = new[] { "", "K", "M", "B", "T", "Q" }
        .Concat(Enumerable.Range(0, 97).Select(i => new string((char)(65 + i % 26), 2 + i / 26)))
        .ToArray();
}
