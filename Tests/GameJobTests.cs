using System;
using System.Diagnostics;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

// The game's jobs (../shared/JOBS.md 1 to 10), each played through the Host as a player would:
// one class a job, so that the games run side by side.

public class BootTest
{
    [Fact]
    public void BootsToPlayWithAndWithoutTheServer()
    {
        using (HostGame game = new HostGame())
        {
            Assert.Equal("<sprite=0> 0", game.Text(HostGame.Hud));
            game.WaitForLine(l => l == "Sync time success", 5);
            game.WaitForLine(l => l == "offline earning : 0", 5);
            Assert.Equal("LEVEL 1", game.Text(HostGame.TrainStation + "/levelText"));
        }
        using (HostGame game = new HostGame(withServer: false))
        {
            Assert.Equal("<sprite=0> 0", game.Text(HostGame.Hud));
            game.WaitForLine(l => l == "Sync time failed", 5);
        }
    }
}

public class SpawnTest
{
    [Fact]
    public void PassengersQueueAtTheBoughtCounterUpToItsCapacity()
    {
        using (HostGame game = new HostGame())
        {
            game.BuyFirstCounter();
            // One passenger every 2 s, ten at most.
            Thread.Sleep(23000);
            game.Send("pause");
            JArray counters = (JArray)game.SavedUserData()["airportData"]["counters"];
            Assert.Equal(10, (int)counters[0]["capacity"]);
            Assert.Equal(10, (int)counters[0]["passengerInLine"]);
            Assert.Equal(0, (int)counters[1]["passengerInLine"]);
        }
    }
}

public class CheckInTest
{
    [Fact]
    public void TapsOnTheLaneCheckInAPassengerFasterAndPayTheStation()
    {
        using (HostGame game = new HostGame())
        {
            game.BuyFirstCounter();
            Thread.Sleep(3000);
            // The first tap starts a 2.6 s check-in; each further tap cuts an eighth of it.
            Stopwatch clock = Stopwatch.StartNew();
            for (int i = 0; i < 9; i++)
            {
                game.Tap(HostGame.Lane0);
            }
            game.WaitUntil(HostGame.TrainStation + "/passengerCountText", t => t == "1", 10);
            Assert.True(clock.Elapsed.TotalSeconds < 2.2, "check-in took " + clock.Elapsed.TotalSeconds + " s");
            Assert.Equal("25", game.Text(HostGame.TrainStation + "/moneyInStationText"));

            // A full station takes nobody: however often the front passenger is checked in, nobody pays.
            game.Restart(save => save["airportData"]["transportStation"]["waitingPassengerCount"] = 40);
            for (int i = 0; i < 3; i++)
            {
                Thread.Sleep(2500);
                game.Tap(HostGame.Lane0);
            }
            Thread.Sleep(3000);
            game.Send("pause");
            JObject airport = (JObject)game.SavedUserData()["airportData"];
            Assert.Equal(25, (double)airport["transportStation"]["moneyInStation"]);
            Assert.Equal(1, (int)airport["counters"][0]["processedPassenger"]);
        }
    }
}

public class CounterPopupTest
{
    const string Popup = HostGame.CounterPopup;

    [Fact]
    public void BuyUpgradeHireAndBrowseTheCounters()
    {
        using (HostGame game = new HostGame(money: 400))
        {
            game.OpenPopup(HostGame.Counter0, Popup);
            Assert.Equal("FREE", game.Text(Popup + "/priceText"));
            game.Tap(Popup + "/ButtonUpgrade");
            Assert.Equal("UPGRADE", game.Text(Popup + "/ButtonUpgrade/Label"));
            Assert.Equal("1", game.Text(HostGame.Counter0 + "/levelText"));
            Assert.Equal("$100.05", game.Text(Popup + "/priceText"));
            double money = game.Money();
            Assert.Equal(400, money, 2);

            game.Tap(Popup + "/ButtonUpgrade");
            Assert.Equal("Mercury lvl 2", game.Text(Popup + "/planetNameText"));
            Assert.Equal("27", game.Text(HostGame.Counter0 + "/priceText"));
            Assert.Equal("$115.06", game.Text(Popup + "/priceText"));
            Assert.Equal(money - 100.05, game.Money(), 2);

            Assert.Equal("$ 100", game.Text(Popup + "/priceManagerText"));
            game.Tap(Popup + "/ButtonHireManager");
            Assert.Equal(money - 200.05, game.Money(), 2);
            Assert.Null(game.Text(Popup + "/priceManagerText"));

            game.Tap(Popup + "/ButtonNext");
            Assert.Equal("Venus lvl 1", game.Text(Popup + "/planetNameText"));
            Assert.Equal("BUY", game.Text(Popup + "/ButtonUpgrade/Label"));
            game.Tap(Popup + "/ButtonPrevious");
            Assert.Equal("Mercury lvl 2", game.Text(Popup + "/planetNameText"));
            game.ClosePopup(Popup);
            Assert.Null(game.Text(Popup + "/planetNameText"));

            // The manager checks passengers in with no tap.
            game.WaitUntil(HostGame.TrainStation + "/passengerCountText", t => int.Parse(t) >= 1, 15);
        }
    }
}

public class TrainTest
{
    [Fact]
    public void ATrainTappedAwayDeliversItsPassengersAndMoneyToTheRocketStation()
    {
        using (HostGame game = new HostGame(money: 200))
        {
            game.DeliverTwoPassengers();
            Assert.Equal("50", game.Text(HostGame.RocketStation + "/moneyInStationText"));
            Assert.Equal("0", game.Text(HostGame.TrainStation + "/passengerCountText"));
            Assert.Equal("TRAIN READY", game.Text(HostGame.TrainStation + "/processText"));

            // The popup charges the price it shows, and previews the rate that the next level has:
            // 11 passengers every 8 s of travel and 2 s of loading.
            game.OpenPopup(HostGame.TrainStation, HostGame.TrainPopup);
            Assert.Equal("$115", game.Text(HostGame.TrainPopup + "/priceText"));
            Assert.Equal("66 / min", game.Text(HostGame.TrainPopup + "/nextPassengerPerMinText"));
            game.Tap(HostGame.TrainPopup + "/ButtonUpgrade");
            Assert.Equal(85, game.Money(), 2);
            Assert.Equal("66 / min", game.Text(HostGame.TrainPopup + "/passengerPerMinText"));
            game.ClosePopup(HostGame.TrainPopup);

            // With two loads waiting (none boarded before the restart), a train carries one.
            game.Restart(save => save["airportData"]["transportStation"]["waitingPassengerCount"] = 22);
            game.Tap(HostGame.Train);
            game.WaitUntil(HostGame.RocketStation + "/passengerCountText", t => t == "13", 20);
            Assert.Equal("11", game.Text(HostGame.TrainStation + "/passengerCountText"));

            // Passengers the full rocket station sent back, with nobody waiting, carry no money.
            game.Restart(save => { save["airportData"]["transportStation"]["passengerInTrain"] = 3; save["airportData"]["transportStation"]["waitingPassengerCount"] = 0; });
            Assert.Equal("0", game.Text(HostGame.TrainStation + "/moneyInTrainText"));
        }
    }
}

public class RocketTest
{
    [Fact]
    public void ARocketLaunchPaysThePlayer()
    {
        using (HostGame game = new HostGame(money: 200))
        {
            game.DeliverTwoPassengers();
            // The popup charges the price it shows.
            game.OpenPopup(HostGame.RocketStation, HostGame.RocketPopup);
            Assert.Equal("$172.5", game.Text(HostGame.RocketPopup + "/priceText"));
            game.Tap(HostGame.RocketPopup + "/ButtonUpgrade");
            game.ClosePopup(HostGame.RocketPopup);
            Assert.Equal(27.5, game.Money(), 2);

            game.Tap(HostGame.Rocket);
            Assert.Equal("0", game.Text(HostGame.RocketStation + "/passengerCountText"));
            game.WaitUntil(HostGame.Hud, t => t == "<sprite=0> 77.5", 10);
        }
    }
}

public class MilestoneTest
{
    [Fact]
    public void TheLevelThreeMilestoneDoublesTheTicketPrice()
    {
        // On an Indonesian phone (the game's second language), which writes 1,08 where the tables
        // write 1.08: the tables read the same, the texts show a decimal comma.
        using (HostGame game = new HostGame(money: 400, environment: "LANG=id_ID.UTF-8"))
        {
            game.BuyFirstCounter();
            game.OpenPopup(HostGame.Counter0, HostGame.CounterPopup);
            game.Tap(HostGame.CounterPopup + "/ButtonUpgrade");
            // Level 2: 25 x 1.08. Level 3 has the bonus multiplier 2: 25 x 1.08^2 x 2, not 29.16.
            Assert.Equal("27", game.Text(HostGame.Counter0 + "/priceText"));
            Assert.Equal("> $ 58,32", game.Text(HostGame.CounterPopup + "/nextTicketPriceText"));
            game.Tap(HostGame.CounterPopup + "/ButtonUpgrade");
            Assert.Equal("58,32", game.Text(HostGame.Counter0 + "/priceText"));
        }
    }
}

public class OfflineEarningTest
{
    const string Earning = HostGame.OfflinePopup + "/earningText";

    [Fact]
    public void BackAfterAWhileThePlayerGetsTheRocketStationsEarnings()
    {
        // On a phone east of GMT.
        using (HostGame game = new HostGame(money: 1200, environment: "TZ=Asia/Jakarta"))
        {
            // Offline earnings come from a rocket station with a manager and money waiting.
            game.DeliverTwoPassengers();
            game.OpenPopup(HostGame.RocketStation, HostGame.RocketPopup);
            game.Tap(HostGame.RocketPopup + "/ButtonHireManager");
            game.ClosePopup(HostGame.RocketPopup);
            double money = game.Money();

            game.Send("pause");
            // The game's clock, which stamps the leave time, is the server's UTC time.
            long left = (long)game.SavedUserData()["lastPlayedTime"];
            Assert.InRange(left - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -5000, 5000);
            Thread.Sleep(6000);
            game.Send("resume");
            string text = game.WaitUntil(Earning, t => t.StartsWith("YOU GOT\\n"), 5);
            double earned = HostGame.Amount(text.Substring("YOU GOT\\n".Length));
            Assert.True(earned > 0);
            Assert.Equal(money + earned, game.Money(), 0);
            game.Tap(HostGame.OfflinePopup + "/ButtonClose");
            Assert.Null(game.Text(Earning));

            // And after a new start, for an hour at most: two hours away pay one (shown in thousands).
            double perSecond = (double)game.SavedUserData()["moneyPerSec"];
            game.Restart(save => save["lastPlayedTime"] = (long)save["lastPlayedTime"] - 7200000);
            text = game.WaitUntil(Earning, t => t.StartsWith("YOU GOT\\n"), 5);
            Assert.Equal(3600 * perSecond / 1000, HostGame.Amount(text.Substring("YOU GOT\\n".Length)) / 1000, 2);
        }
    }
}

public class RestoreTest
{
    [Fact]
    public void ProgressIsRestoredAfterARestart()
    {
        using (HostGame game = new HostGame())
        {
            game.BuyFirstCounter();
            game.CheckIn(1);
            Assert.Equal("1", game.Text(HostGame.Counter0 + "/levelText"));
            Assert.Equal("25", game.Text(HostGame.TrainStation + "/moneyInStationText"));

            game.Restart();
            Assert.Equal("1", game.Text(HostGame.Counter0 + "/levelText"));
            Assert.Equal("1", game.Text(HostGame.TrainStation + "/passengerCountText"));
            Assert.Equal("25", game.Text(HostGame.TrainStation + "/moneyInStationText"));
            Assert.Equal("", game.Text("Scene/Airport/Counters/Counter1/levelText"));

            // A save from before the later counters were added keeps its counters; the rest start new.
            game.Restart(save => ((JArray)save["airportData"]["counters"]).RemoveAt(7));
            Assert.Equal("1", game.Text(HostGame.Counter0 + "/levelText"));
        }
    }
}

public class CameraTest
{
    [Fact]
    public void ADragPansAndAPopupFocusesAndReturns()
    {
        using (HostGame game = new HostGame())
        {
            double[] start = game.CameraPosition();
            game.Send("drag 540 960 240 960");
            Thread.Sleep(1000);
            double[] panned = game.CameraPosition();
            Assert.True(panned[0] > start[0] + 1, "x " + start[0] + " -> " + panned[0]);
            Assert.Equal(start[2], panned[2], 2);

            // The counter popup brings the camera to the counter, 30 in front of its focus point.
            game.Tap(HostGame.Counter0);
            Thread.Sleep(2000);
            Assert.Equal(-42.0, game.CameraPosition()[2], 1);
            game.Tap(HostGame.CounterPopup + "/ButtonClose");
            Thread.Sleep(2000);
            Assert.Equal(start[2], game.CameraPosition()[2], 1);
        }
    }
}
