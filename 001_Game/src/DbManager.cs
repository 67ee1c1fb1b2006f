/*
 * Turns the game's tab-separated text tables into typed rows: counters, transport stations, rocket
 * stations and the two milestone sets. Init reads each TextAsset from GameManager.Instance.main
 * and passes it to LoadTsv. LoadTsv splits the text into rows and cells, skips blank rows and the
 * header, and hands every data row to a callback that parses it and adds it to the right list.
 * Each table's header row is known by its first cell, such as "id" or "target". The getters give
 * out arrays or the first row of a table to the other managers.
 */
using System;
using System.Collections.Generic;
using PriroNix.BaseClass;
using UnityEngine;

public class DBManager : Singleton<DBManager>
{
    private AssetManager assetManager;

    private List<CounterData> counterList = new List<CounterData>();
    private List<TransportStationData> transportStationList = new List<TransportStationData>();
    private List<RocketStationData> rocketStationList = new List<RocketStationData>();
    private List<CounterMilestone> counterMilestoneList = new List<CounterMilestone>();
    private List<StationMilestone> stationMilestoneList = new List<StationMilestone>();

    public DBManager() { }

    public void Init(Action callback)
    {
        assetManager = GameManager.assetManager;
        
        Debug.Log("init DB Manager");
        Game.Main main = GameManager.Instance.main;
        var counterData = main.counterDB;
        var transportStationData = main.trainStationDB;
        var rocketStationData = main.rocketStationDB;
        var counterMilestoneData = main.counterMilestoneDB;
        var stationMilestoneData = main.stationMilestoneDB;

        // The callbacks ignore the header and parse cells by position, so column order in the
        // table matters.
        ParseList<CounterData>(counterList, counterData, "id", (header, cells) =>
        {
            var data = CounterData.ParseFromTsv(cells);
            counterList.Add(data);
        });
        ParseList<TransportStationData>(transportStationList, transportStationData, "stationCapacity", (header, cells) =>
        {
            var data = TransportStationData.ParseFromTsv(cells);
            transportStationList.Add(data);
        });

        ParseList<RocketStationData>(rocketStationList, rocketStationData, "stationCapacity", (header, cells) =>
        {
            var data = RocketStationData.ParseFromTsv(cells);
            rocketStationList.Add(data);
        });

        ParseList<CounterMilestone>(counterMilestoneList, counterMilestoneData, "target", (header, cells) =>
        {
            var data = CounterMilestone.ParseFromTsv(cells);
            counterMilestoneList.Add(data);
        });

        ParseList<StationMilestone>(stationMilestoneList, stationMilestoneData, "target", (header, cells) =>
        {
            var data = StationMilestone.ParseFromTsv(cells);
            stationMilestoneList.Add(data);
        });

        PriroNix.Utilities.Util.SafeInvoke(callback);
    }

    private void ParseList<T>(List<T> list, TextAsset textAsset, string firstCell, Action<string[], string[]> parseFunc)
    {
        // Clearing first means a repeated Init replaces the rows instead of adding them twice. The
        // list itself is filled only by the callback.
        list.Clear();

        LoadTsv(textAsset.text, firstCell, parseFunc);
    }

    private void LoadTsv(string rawData, string firstCell, Action<string[], string[]> parseFunc)
    {
        // Only text that is exactly empty is rejected; empty text throws this exception.
        if (rawData == string.Empty)
            throw new Exception("Failed, File not found?");

        var rows = rawData.Split('\n');
        var header = new string[0];
        foreach (string data in rows)
        {
            var cells = data.Split('\t');

            // Ignore empty row or header
            if (cells.Length <= 1)
                continue;
            if (cells[0] == firstCell)
            {// Get header cells count
                // Rows before the header are checked against a zero-length header, so they always
                // pass the length check.
                header = cells;
                continue;
            }

            // Cek jika data excel ada yg kurang satu biar ga error dan jadi tahu barisnya brp yg salah
            if (cells.Length < header.Length)
            {
                UnityUtility.Log(string.Join("|", header), string.Empty);
                UnityUtility.Log(string.Join("|", cells), string.Empty);
                throw new Exception("Failed loading, cells count mismatch: " + cells.Length);
            }

            parseFunc.Invoke(header, cells);
        }
    }

    public CounterData[] GetCounterDB()
    {
        return counterList.ToArray();
    }

    public TransportStationData GetTransportStationDB()
    {
        // Only the first row of the table is used. An empty table throws
        // ArgumentOutOfRangeException.
        return transportStationList[0];
    }

    public RocketStationData GetRocketStationDB()
    {
        return rocketStationList[0];
    }

    public CounterMilestone[] GetCounterMilestoneDB()
    {
        return counterMilestoneList.ToArray();
    }

    public StationMilestone[] GetStationMilestoneDB()
    {
        return stationMilestoneList.ToArray();
    }
}
