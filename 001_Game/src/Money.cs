/*
 * Wraps a money amount that is always capped: every value written goes through Util.Cap, including
 * the sums from Add.
 */
using System;
using PriroNix.Config;

public class Money {
    private static int _MAX_DIGIT = 9;	//9 max value for integer
    public double value { get; private set; }
    public double digit { get; private set; }
    public int exponent { get; private set; }
    public int annot { get; private set; }
    private int _annot;
    private double _digit;
    public string digitString { get; private set; }
    public string annotString { get; private set; } 
    public bool isMax { get; private set; } 
    public bool useAnnot { get; private set; }
    public Money() : this(0) { }
    public Money(double d) { Set(d); }
    /// <summary>
    /// Takes a mantissa and a power of ten: (2.5, 3) stores 2500 before capping.
    /// </summary>
    public Money(double val, double exponent) : this(val * Math.Pow(10,exponent))
    {

    }

    public void Set(double d) {
        value = Util.Cap(d, true);
    }

    public void Add(double d) {
		Set (value + d);
    }
}
