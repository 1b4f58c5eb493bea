/*
 * Declares generic Action delegates taking two or three parameters, Func delegates taking zero to
 * four parameters and returning TResult, and a parameterless void Func.
 */
using System;

namespace GALRALIX
{
	public delegate void Action<T1, T2>(T1 param1, T2 param2);
	public delegate void Action<T1, T2, T3>(T1 param1, T2 param2, T3 param3);
	public delegate void Func();
	public delegate TResult Func<TResult>();
	public delegate TResult Func<T1, TResult>(T1 param);
	public delegate TResult Func<T1, T2, TResult>(T1 param1, T2 param2);
	public delegate TResult Func<T1, T2, T3, TResult>(T1 param1, T2 param2, T3 param3);
	public delegate TResult Func<T1, T2, T3, T4, TResult>(T1 param1, T2 param2, T3 param3, T4 param4);
}
