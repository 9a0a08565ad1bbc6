// Replaces the NGUI 2.x UI kit: BetterList, the growable buffer that widgets fill with their geometry.
using System;

public class BetterList<T>
{
	T[] mBuffer;
	int mSize;

	public void Add(T item)
	{
		if (mBuffer == null) mBuffer = new T[32];
		else if (mSize == mBuffer.Length) Array.Resize(ref mBuffer, mSize << 1);
		mBuffer[mSize++] = item;
	}

	// Helpers for the kit itself.
	internal int size { get { return mSize; } }

	internal T this[int i] { get { return mBuffer[i]; } }

	internal void Clear() { mSize = 0; }
}
