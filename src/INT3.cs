using UnityEngine;

/// <summary>
/// マップのインデックス(整数の3次元座標)
/// A class, not a struct: callers use null for "no index". ==, != compare by value and accept null.
/// </summary>
public class INT3
{
	public int x;
	public int y;
	public int z;

	public INT3()
	{
	}

	public INT3(int x, int y, int z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	// コピー
	public INT3(INT3 src)
	{
		x = src.x;
		y = src.y;
		z = src.z;
	}

	public static INT3 operator +(INT3 a, INT3 b)
	{
		return new INT3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public static INT3 operator -(INT3 a, INT3 b)
	{
		return new INT3(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public static bool operator ==(INT3 a, INT3 b)
	{
		// ReferenceEquals is used because == inside this operator would call itself.
		if (ReferenceEquals(a, b)) return true;
		if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
		return a.x == b.x && a.y == b.y && a.z == b.z;
	}

	public static bool operator !=(INT3 a, INT3 b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		// A null or non-INT3 argument gives false.
		return this == (obj as INT3);
	}

	public override int GetHashCode()
	{
		// Equal values give equal hashes, matching ==. The fields are public and mutable, so
		// changing an INT3 that is used as a dictionary key loses it.
		return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ", " + z + ")";
	}

	// Vector3に変換(インデックスそのままの座標)
	public Vector3 ToVector()
	{
		// These are raw index values, unlike Utils.IndexToPosition, which scales y by fChipHeight.
		return new Vector3(x, y, z);
	}
}
