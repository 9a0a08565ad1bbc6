/*
 * Holds an int as four bytes after adding a fixed offset, storing them in high, low, third, second
 * order. GetValue reassembles that order and subtracts the offset; any overflow wraps.
 */
using UnityEngine;

public class MagicInt
{
	byte[] m_data = new byte[4];
	
	static int s_sand = 19088743;
	
	public MagicInt(int v)
	{
		SetValue(v);
	}
	
	public void SetValue(int v)
	{
		v += s_sand;
		
		m_data[0] = (byte)((v & 0xff000000) >> 24);
		m_data[3] = (byte)((v & 0x00ff0000) >> 16);
		m_data[2] = (byte)((v & 0x0000ff00) >> 8);
		m_data[1] = (byte)((v & 0x000000ff));
	}
	
	public int GetValue()
	{
		
		int v = 0;
		
		v |= (m_data[0] << 24);
    	v |= (m_data[3] << 16);
		v |= (m_data[2] << 8);
    	v |= (m_data[1]);
		
		return v - s_sand;
	}
}
