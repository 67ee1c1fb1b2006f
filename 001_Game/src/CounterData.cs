/*
 * Holds one counter's base values: id, passenger interval, line capacity, processing time and
 * three prices. It is built directly or parsed from a tab-separated row, and CounterItem scales
 * these values by level.
 */
using PriroNix;
using System;

[Serializable]
public class CounterData
{
    public int id;
    public float passengerTime;
    public int lineCapacity;
    public long processTime;
    public double ticketPrice;
    public double upgradePrice;
    public double managerPrice;

    public CounterData()
    {
    }

    public CounterData(int id, float passengerTime, int lineCapacity,
        float processTime, double ticketPrice, double upgradePrice, double managerPrice)
    {
        this.id = id;
        this.passengerTime = passengerTime;
        this.lineCapacity = lineCapacity;
        // The float argument is truncated toward zero, so 2.9 is stored as 2.
        this.processTime = (long) processTime;
        this.ticketPrice = ticketPrice;
        this.upgradePrice = upgradePrice;
        this.managerPrice = managerPrice;
    }

    /// <summary>
    /// Reads seven cells in the same order as the fields are declared. A shorter row throws
    /// IndexOutOfRangeException, and extra cells are ignored.
    /// </summary>
    public static CounterData ParseFromTsv(string[] cells)
    {
        var data = new CounterData();

        int idx = -1;
        data.id = TextUtility.ParseInt(cells[++idx]);
        data.passengerTime = TextUtility.ParseFloat(cells[++idx]);
        data.lineCapacity = TextUtility.ParseInt(cells[++idx]);
        data.processTime = TextUtility.ParseInt(cells[++idx]);
        data.ticketPrice = TextUtility.ParseDouble(cells[++idx]);
        data.upgradePrice = TextUtility.ParseDouble(cells[++idx]);
        data.managerPrice = TextUtility.ParseDouble(cells[++idx]);

        return data;
    }
}
