/*
 * Holds a transport station's base values: station and transport capacity, transport and loading
 * time, and upgrade and manager price. It is built directly or parsed from a tab-separated row.
 */
using System;

[Serializable]
public class TransportStationData
{
    public int stationCapacity;
    public int transportCapacity;
    public long transportTime;
    public long loadingTime;
    public double upgradePrice;
    public double managerPrice;

    public TransportStationData()
    {
    }

    /// <summary>
    /// Stores the arguments unchanged; the parameterless constructor leaves everything at zero for
    /// ParseFromTsv to fill.
    /// </summary>
    public TransportStationData(int stationCapacity, int transportCapacity,
        long transportTime, long loadingTime, double upgradePrice, double managerPrice)
    {
        this.stationCapacity = stationCapacity;
        this.transportCapacity = transportCapacity;
        this.transportTime = transportTime;
        this.loadingTime = loadingTime;

        this.upgradePrice = upgradePrice;
        this.managerPrice = managerPrice;
    }

    /// <summary>
    /// Reads six cells in field order. A shorter row throws IndexOutOfRangeException, and the two
    /// times are parsed as int and widened to long.
    /// </summary>
    public static TransportStationData ParseFromTsv(string[] cells)
    {
        var data = new TransportStationData();

        int idx = -1;
        data.stationCapacity = TextUtility.ParseInt(cells[++idx]);
        data.transportCapacity = TextUtility.ParseInt(cells[++idx]);
        data.transportTime = TextUtility.ParseInt(cells[++idx]);
        data.loadingTime = TextUtility.ParseInt(cells[++idx]);
        data.upgradePrice = TextUtility.ParseDouble(cells[++idx]);
        data.managerPrice = TextUtility.ParseDouble(cells[++idx]);

        return data;
    }
}
