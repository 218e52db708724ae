/*
 * Holds a table of tracks keyed by an object id and a track id joined with a dot, or by the track
 * id alone when no object id is given. SetupTrack creates or reuses an entry, and TrackValue then
 * looks it up and folds a reading into it. A missing key is logged through Unity's debug log and
 * reported as null or false rather than thrown. Reset and DumpTracks walk every stored track.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;


public class Tracker
{
    private Dictionary<String, Track> m_tracks;

    public Tracker()
    {
        m_tracks = new Dictionary<string, Track>();
    }

    public IEnumerable<Track> Tracks { get { return m_tracks.Values; } }


    public void SetupTrack(String ObjectId, String TrackId, TrackType type, Int64 startValue)
    {
        String key = GetKey(ObjectId, TrackId);
        Track track;
        if (m_tracks.TryGetValue(key, out track))
        {
            // A matching type keeps the existing track and only overwrites its current value, so
            // its Reset point stays the earlier start value. A different type replaces the track
            // with a new one.
            if (track.Type == type)
            {
                track.Value = startValue;
            }
            else
            {
                track = new Track(key, type, startValue);
                m_tracks[key] = track;
            }

        }
        else
        {
            track = new Track(key, type, startValue);
            m_tracks.Add(key, track);
        }
    }


    private String GetKey(string ObjectId, String TrackId)
    {
        if (String.IsNullOrEmpty(ObjectId))
            return TrackId;

        // For example, object "car" and track "speed" give the key "car.speed".
        return ObjectId + "." + TrackId;
    }

    public Track GetTrack(string key)
    {
        Track track = null;
        if(m_tracks.TryGetValue(key, out track))
        {
            return track;
        }
        Debug.LogError("Unable to Find Track:" + key);
        return null;
    }

    public Track GetTrack(String ObjectId, String TrackId)
    {
        return GetTrack(GetKey(ObjectId, TrackId));

    }

    /// <summary>
    /// Takes an already composed key, as built by GetKey, not a bare track id.
    /// </summary>
    public bool TrackValue(String key, Int64 value)
    {
        Track track = GetTrack(key);
        if (track != null)
        {
            return track.TrackValue(value);
        }
        return false;
    }


    public bool TrackValue(String ObjectId, String TrackId, Int64 value)
    {
        Track track = GetTrack(ObjectId, TrackId);
        if (track != null)
        {
            return track.TrackValue(value);
        }
        return false;
    }


    public void Reset()
    {
        foreach(Track track in m_tracks.Values)
        {
            track.Reset();
        }
    }

    public String DumpTracks()
    {
        StringBuilder builder = new StringBuilder();
        foreach(Track track in m_tracks.Values)
        {
            // Writes one line per track as key:value, for example car.speed:42, where the key is
            // the composed table key.
            builder.Append(track.Ident);
            builder.Append(":");
            builder.Append(track.Value);
            builder.AppendLine();
        }
        return builder.ToString();
    }
}
