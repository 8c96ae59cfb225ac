/*
 * Lazy singleton base: Instance builds one T with its parameterless constructor on first access,
 * and each subclass supplies Initialize with an optional callback and argument.
 */
using System;

namespace ZP1Engine
{
	public abstract class ClassHandle<T> where T : new()
	{
		/// <summary>
		/// Static per closed generic type, so each T has its own instance.
		/// </summary>
		private static T _instance;
		public static T Instance
		{
			get
			{
				// ReSharper disable once ConvertIfStatementToNullCoalescingAssignment
				if (_instance == null)
				{
					_instance = new T();
				}

				return _instance;
			}
		}
		
		public abstract void Initialize(Action finish = null, object parameter = null);
	}
}
