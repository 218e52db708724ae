/*
 * Keeps one named 64-bit running figure and folds each new reading into it according to its type:
 * largest so far, smallest so far, a running sum or a running difference. The constructors set the
 * starting figure, and Reset restores it. TrackValue stores the result of Evaluate, and Compare
 * gives the stored figure as a float ratio against a given value.
 */
using UnityEngine;
using System;

public class Track  {
    private String m_ident;
    private Int64 m_value;
    private Int64 m_startValue;
    private TrackType m_type;

    public Track(String ident, TrackType type)
    {        
        m_ident = ident;
        m_type = type;
        
        // Biggest and Incriment start at zero. Smallest and Decrement start at Int64.MaxValue, so
        // the first Smallest reading wins Math.Min. Any other type keeps the field default of
        // zero.
        switch(m_type)
        {
            case TrackType.Biggest:
            case TrackType.Incriment:
                m_value = 0;
                break;
            case TrackType.Smallest:
            case TrackType.Decrement:
                m_value = Int64.MaxValue;
                break;
        }
        m_startValue = m_value;
    }

    public Track(String ident, TrackType type, Int64 startValue)
    {
        m_ident = ident;
        m_type = type;
        m_value = startValue;
        m_startValue = m_value;
    }

    public String Ident {  get { return m_ident; } }

    public Int64 Value
    {
        get { return m_value; }
        set { m_value = value; }
    }
    public TrackType Type { get { return m_type; } }


    public bool TrackValue(Int64 value)
    {
        m_value = Evaluate(value);
        // True when the reading became the stored figure. For example, a Biggest track at 5 given
        // 7 stores 7 and returns true, but given 3 it keeps 5 and returns false.
        return (value == m_value);
    }

    public Int64 Evaluate(Int64 value)
    {
        switch (m_type)
        {
            case TrackType.Biggest:
                return Math.Max(m_value, value);
            case TrackType.Smallest:
                return Math.Min(m_value, value);
            case TrackType.Incriment:
                return m_value+value;
            case TrackType.Decrement:
                return m_value-value;
        }
        // For a type not listed above, the reading passes through unchanged.
        return value;
    }

    public float Compare(Int64 value)
    {
        switch (m_type)
        {
            case TrackType.Biggest:
            case TrackType.Incriment:
                // The ratio is turned so that a Biggest or Incriment track storing 50, compared
                // with 100, gives 0.5. A Smallest or Decrement track storing 200, compared with
                // 100, also gives 0.5.
                return Convert.ToSingle(Convert.ToDouble(m_value) / Convert.ToDouble(value));                
            case TrackType.Smallest:
            case TrackType.Decrement:
                return Convert.ToSingle(Convert.ToDouble(value) / Convert.ToDouble(m_value));
        }
        return 0;
    }

    public void Reset()
    {
        m_value = m_startValue;
    }
}
