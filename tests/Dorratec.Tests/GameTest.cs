using System;
using System.IO;
using Dorratec;
using UnityEngine;

// Every test begins with an empty world and no save.dat, and reads the game's log from m_Out.
public abstract class GameTest : IDisposable
{
	protected static readonly string SavePath = Utils.GetApplicationPath() + "/save.dat";
	protected readonly StringWriter m_Out = new StringWriter();
	readonly TextWriter m_Console = Console.Out;

	protected GameTest()
	{
		Host.Reset();
		File.Delete(SavePath);
		Console.SetOut(m_Out);
	}

	public virtual void Dispose()
	{
		Console.SetOut(m_Console);
		Host.Reset();
		File.Delete(SavePath);
	}
}
