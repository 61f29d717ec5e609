using UnityEngine;
using System;
using InternetTime;

/// <summary>
/// Allows us to access time from remote NTP servers 
/// </summary>
public static class TimeManager
{
    private const float SYNC_WAIT_TIME = 5f; //Wait this many seconds before syncing again just to avoid spamming too many times in one frame

    private static bool _successfullySyncedWithServer;
    private static SNTPClient _sntp;
    private static DateTime _currentTime;
    private static float _previousTickTime;
    /// <summary>
    /// Starts at -10 so the first call is past the 5 second wait even when realtimeSinceStartup is
    /// still near zero.
    /// </summary>
    private static float _lastSyncTime = -10f;
    private static int _hostIdx; //Cycle through different hosts, just to make sure we don't spam one host too much

    public static bool successfullySyncedWithServer { get { return _successfullySyncedWithServer; } }
    public static DateTime currentTime { get { return _currentTime; } }
    public static string currentTimeString { get { return _currentTime.ToString("dd/MM/yyyy HH:mm:ss.fff"); } }

    public static void CleanUp()
    {
        _sntp = null;
    }

    /// <summary>
    /// Call this to sync with current time.
    /// </summary>
    public static void SyncTimeWithServer(bool force = false)
    {
        // realtimeSinceStartup keeps running across level loads, so the next unforced sync waits
        // at most 5 seconds.
        if (force || Time.realtimeSinceStartup - _lastSyncTime > SYNC_WAIT_TIME)
        {
            if (_sntp == null)
            {
                // The client is built once with one host and kept until CleanUp, so the host only
                // rotates after CleanUp clears it.
                _sntp = new SNTPClient(GetHost());
            }

            try
            {
                _sntp.Connect(false);

                // Server time is the destination timestamp corrected by the measured clock offset
                // in milliseconds.
                _currentTime = _sntp.DestinationTimestamp.AddMilliseconds(_sntp.LocalClockOffset);
                _successfullySyncedWithServer = true;
            }
            catch (Exception) //If failed to get a response from server, just fall back on system time
            {
                // On failure the local clock is used and the flag stays false, so callers can tell
                // server time from system time.
                _currentTime = DateTime.Now;
                _successfullySyncedWithServer = false;
            }
            // Stamped on failure too, so a failing server is not retried every frame.
            _lastSyncTime = Time.realtimeSinceStartup;
            _previousTickTime = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Increments internal time based on how much time passed since last frame
    /// (This is done rather than actually a sync because it's really expensive)
    /// </summary>
    public static void Tick()
    {
        // Uses real time, not scaled time, so pausing or slowing the game does not hold the clock
        // back. Each call measures from the last tick or sync.
        float deltaTime = Time.realtimeSinceStartup - _previousTickTime;
        _previousTickTime = Time.realtimeSinceStartup;
        _currentTime = _currentTime.AddSeconds(deltaTime);
    }

    private static string GetHost()
    {
        string host = null;
        // The default branch is never reached because the index wraps from 4 back to 0.
        switch (_hostIdx)
        {
            case 0:
                host = "pool.ntp.org";
                break;
            case 1:
                host = "0.pool.ntp.org";
                break;
            case 2:
                host = "1.pool.ntp.org";
                break;
            case 3:
                host = "2.pool.ntp.org";
                break;
            default:
                host = "3.pool.ntp.org";
                break;
        }

        // Cycles 0,1,2,3 and back, so "3.pool.ntp.org" is never picked.
        _hostIdx++;
        if (_hostIdx > 3)
        {
            _hostIdx = 0;
        }

        return host;
    }
}
