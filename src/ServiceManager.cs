/*
 * AbstractService gives services an initialized flag and Initialize/Unload events raised from
 * InitializeService and UnloadService. ServiceManager keeps services in add order, initializes or
 * unloads each whose flag calls for it, and shows any exception in a message box before continuing
 * with the next. GetService finds services by type and caches the answers in a hashtable that
 * UnloadAllServices clears. Dispose unloads, then disposes every service.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZalmeDor.Core.Services
{
	public class AbstractService : IService
	{
		protected bool m_isInitialize = false;
		
		public virtual void InitializeService()
		{
			// Handlers run before the flag is set, so they still see isInitialize as false.
			this.OnInitialize(EventArgs.Empty);
			m_isInitialize = true;
		}
		
		public virtual void UnloadService()
		{
			this.OnUnload(EventArgs.Empty);
			m_isInitialize = false;
		}
		
		public bool isInitialize {
			get { return m_isInitialize; }
		}
		
		#region Events 
		
		event EventHandler OnInitializeEvent;
		public event EventHandler Initialize {
			// Synchronized locks on the instance, so concurrent subscriptions cannot lose a
			// handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { OnInitializeEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { OnInitializeEvent -= value; }
		}
		
		event EventHandler OnUnloadEvent;
		public event EventHandler Unload {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { OnUnloadEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { OnUnloadEvent -= value; }
		}
		
		#endregion
		
		/// <summary>
		/// Dispose does not call OnUnload automatically.
		/// </summary>
		public virtual void Dispose()
		{
			
		}
		
		protected virtual void OnInitialize(EventArgs e)
		{
			if (OnInitializeEvent != null) {
				OnInitializeEvent(this, e);
			}
		}
		
		protected virtual void OnUnload(EventArgs e)
		{
			if (OnUnloadEvent != null) {
				OnUnloadEvent(this, e);
			}
		}
	}
	
	public class ServiceManager : IDisposable
	{
		protected Hashtable servicesHashtable = new Hashtable();
		protected ArrayList serviceList       = new ArrayList();
		
		protected bool m_isInitialize = false;
		
		public virtual void InitializeServices()
		{
			foreach (IService service in serviceList) {
				try {
					if (!service.isInitialize)
						service.InitializeService();
				} catch (System.Exception e) {
					MessageBox.Show(e.Message);
				}
			}
			// Set even when some services threw during initialization.
			m_isInitialize = true;
		}
		
		public virtual void UnloadAllServices()
		{
			// Clearing the cache means later GetService calls rescan the list.
			servicesHashtable.Clear();
			foreach (IService service in serviceList) {
				try {
					if (service.isInitialize)
						service.UnloadService();
				} catch (System.Exception e) {
					MessageBox.Show(e.Message);
				}
			}
			m_isInitialize = false;
		}
		
		protected virtual void AddService(IService service)
		{
			serviceList.Add(service);
		}
		
		public IService GetService(Type serviceType)
		{
			IService retService = (IService)servicesHashtable[serviceType];
			if (retService != null) {
				return retService;
			}
			foreach (IService serv in serviceList) {
				// The first added service assignable to the type wins, so asking for IService
				// returns the first service; a miss returns null and is not cached.
				if (serviceType.IsInstanceOfType(serv)) {
					servicesHashtable[serviceType] = serv;
					return serv;
				}
			}
			return null;
		}
		
		public bool isInitialize {
			get { return m_isInitialize; }
		}
		
		public void Dispose()
		{
			// Each service is still disposed even if unloading threw.
			try {
				UnloadAllServices();
			} catch (System.Exception) {}
			foreach (IService service in serviceList) {
				service.Dispose();
			}
		}
	}
}
