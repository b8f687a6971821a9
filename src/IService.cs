/*
 * Contract for services that initialize, unload, raise matching events and report state.
 */
using System;

namespace ZalmeDor.Core.Services
{
	public interface IService : IDisposable
	{
		void InitializeService();
		void UnloadService();
		
		event EventHandler Initialize;
		event EventHandler Unload;
		bool isInitialize { get; }
	}
}
