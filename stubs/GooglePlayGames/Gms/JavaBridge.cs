// Stand-in for the Google Play Games plugin's Java bridge classes that src/Com's interfaces name
// (Com.Google.Android.Gms Status, PendingResult, GoogleApiClient, Stats_LoadPlayerStatsResultObject).
// There is no Java side: nothing creates them, they only let the interfaces be declared.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class PendingResult<R>
    {
    }

    public class GoogleApiClient
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
