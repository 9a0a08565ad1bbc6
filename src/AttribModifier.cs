/*
 * Computes an attribute from a base value and named modifiers as src times every multiplier plus
 * every addend. Multipliers and addends live in two string-keyed dictionaries. Each mutating
 * method calls Refresh, so Result stays current. CalcResult applies the same modifiers to another
 * base without changing any state.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttribModifier
{
    /// <summary>
    /// A single counter feeds both keyless Add overloads, so generated keys differ across both
    /// dictionaries.
    /// </summary>
    private int m_counter = 0;
    private float m_src = 1.0f;
    private float m_result = 1.0f;
    
    private Dictionary<string, float> m_unit_add = new Dictionary<string, float>();
    private Dictionary<string, float> m_unit_multi = new Dictionary<string, float>();

    public AttribModifier()
    {

    }

    public AttribModifier(float src)
    {
        m_src = src;
        Refresh();

        return ;
    }

    /// <summary>
    /// The dictionaries are rebuilt so that later changes to either instance don't reach the other.
    /// dest must already exist.
    /// </summary>
    public void CopyTo(ref AttribModifier dest)
    {
        dest.m_src = m_src;
        dest.m_result = m_result;
        dest.m_counter = m_counter;
        dest.m_unit_add = new Dictionary<string, float>(m_unit_add);
        dest.m_unit_multi = new Dictionary<string, float>(m_unit_multi);

        return ;
    }

    public string AddMul(float v)
    {
        // Generated keys are numeric strings, and Dictionary.Add throws if a caller has already
        // used the same string as a key.
        string key = (++m_counter).ToString();
        m_unit_multi.Add(key, v);
        Refresh();

        return key;
    }

    /// <summary>
    /// A duplicate key returns false and keeps the old value. SetMul overwrites instead.
    /// </summary>
    public bool AddMul(string k, float v)
    {
        if (m_unit_multi.ContainsKey(k))
        {
            return false;
        }
        m_unit_multi.Add(k, v);
        Refresh();

        return true;
    }

    public string AddAdd(float v)
    {
        string key = (++m_counter).ToString();
        m_unit_add.Add(key, v);
        Refresh();

        return key;
    }

    public bool AddAdd(string k, float v)
    {
        if (m_unit_add.ContainsKey(k))
        {
            return false;
        }
        m_unit_add.Add(k, v);
        Refresh();

        return true;
    }

    /// <summary>
    /// A caller-supplied key can exist in both dictionaries, and this removes it from both.
    /// </summary>
    public void Remove(string k)
    {
        if (m_unit_add.ContainsKey(k))
        {
            m_unit_add.Remove(k);
        }
        if (m_unit_multi.ContainsKey(k))
        {
            m_unit_multi.Remove(k);
        }
        Refresh();

        return ;
    }

    public void RemoveAdd(string k)
    {
        // Dictionary.Remove on a missing key just returns false, so unknown keys are harmless.
        m_unit_add.Remove(k);
        Refresh();

        return ;
    }

    public void RemoveMul(string k)
    {
        m_unit_multi.Remove(k);
        Refresh();

        return ;
    }

    /// <summary>
    /// The base value and the key counter are kept, so later generated keys continue the sequence.
    /// </summary>
    public void Clear()
    {
        m_unit_add.Clear();
        m_unit_multi.Clear();
        Refresh();
        
        return ;
    }

    public bool SetAdd(string k, float v)
    {
        if (m_unit_add.ContainsKey(k) == false)
        {
            return AddAdd(k, v);
        }
        m_unit_add[k] = v;
        Refresh();

        return true;
    }

    public bool SetMul(string k, float v)
    {
        if (m_unit_multi.ContainsKey(k) == false)
        {
            return AddMul(k, v);
        }
        m_unit_multi[k] = v;
        Refresh();

        return true;
    }

    public bool GetAdd(string k, out float v)
    {
        if (m_unit_add.ContainsKey(k) == false)
        {
            // A missing key yields 0 and false.
            v = 0;
            return false;
        }
        v = m_unit_add[k];

        return true;
    }

    public bool GetMul(string k, out float v)
    {
        if (m_unit_multi.ContainsKey(k) == false)
        {
            v = 0;
            return false;
        }
        v = m_unit_multi[k];

        return true;
    }

    public float GetAddSum()
    {
        float sum = 0;
        foreach (float add in m_unit_add.Values)
        {
            sum += add;
        }

        return sum;
    }

    public float GetMulSum()
    {
        // This returns a product rather than a sum. With no multipliers it is 1.
        float product = 1.0f;
        foreach (float mul in m_unit_multi.Values)
        {
            product *= mul;
        }

        return product;
    }

    public bool Has(string k)
    {
        return m_unit_multi.ContainsKey(k) || m_unit_add.ContainsKey(k);
    }

    public bool HasMul(string k)
    {
        return m_unit_multi.ContainsKey(k);
    }

    public bool HasAdd(string k)
    {
        return m_unit_add.ContainsKey(k);
    }

    /// <summary>
    /// Multipliers apply before addends. For example, src 10 with multipliers 1.5 and 2 and an
    /// addend of 5 gives 10 * 1.5 * 2 + 5 = 35.
    /// </summary>
    public void Refresh()
    {
        m_result = m_src;
        foreach (KeyValuePair<string, float> mul in m_unit_multi)
        {
            m_result *= mul.Value;
        }
        foreach (KeyValuePair<string, float> add in m_unit_add)
        {
            m_result += add.Value;
        }

        return ;
    }

    public float Result
    {
        get
        {
            return m_result;
        }
    }

    public float CalcResult(float src)
    {
        float ret = src;

        foreach (KeyValuePair<string, float> mul in m_unit_multi)
        {
            ret *= mul.Value;
        }
        foreach (KeyValuePair<string, float> add in m_unit_add)
        {
            ret += add.Value;
        }

        return ret;
    }

    /// <summary>
    /// Returns the recomputed Result for the new base.
    /// </summary>
    public float SetSrc(float src)
    {
        m_src = src;
        Refresh();

        return Result;
    }
}
