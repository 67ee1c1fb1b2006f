// Stand-in for the OnePF (OpenIAB) billing plugin: the project only imports its namespace
// (TransportStationItem.cs "using OnePF;") and calls nothing in it, so this declares the namespace
// alone; the game's billing goes through Unity IAP.
namespace OnePF
{
}
