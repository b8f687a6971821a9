/*
 * Exercises the service base class and manager through small test services: a start counter, a
 * subclass of it, one whose start and unload both throw, and a manager that registers services in
 * the order given. The tests check event order around the initialize flag, reporting and skipping
 * a failing start, first-match lookup by type, restarting after unload, and disposal despite
 * unload errors.
 */
using System;
using System.Windows.Forms;
using Xunit;
using ZalmeDor.Core.Services;

namespace ZalmeDor.Core.Tests
{
	interface ITool : IService {}
	
	class CountingService : AbstractService, ITool
	{
		public int Starts;
		
		public override void InitializeService()
		{
			Starts++;
			base.InitializeService();
		}
	}
	
	class OtherService : CountingService {}
	
	class FailingService : AbstractService
	{
		public override void InitializeService()
		{
			throw new Exception("start failed");
		}
		
		public override void UnloadService()
		{
			throw new Exception("unload failed");
		}
	}
	
	class TestManager : ServiceManager
	{
		public TestManager(params IService[] services)
		{
			foreach (IService service in services) {
				AddService(service);
			}
		}
	}
	
	public class ServiceTests
	{
		[Fact]
		public void ServiceRaisesEventsAroundItsFlag()
		{
			CountingService service = new CountingService();
			bool? flagInHandler = null;
			int unloads = 0;
			// Subscribed and then removed before starting, so the test fails if the removal does
			// not take effect.
			EventHandler removed = delegate { throw new Exception("removed handler called"); };
			service.Initialize += delegate { flagInHandler = service.isInitialize; };
			service.Initialize += removed;
			service.Initialize -= removed;
			service.Unload += delegate { unloads++; };
			service.InitializeService();
			// False here means Initialize is raised before the flag is set.
			Assert.False(flagInHandler.Value);
			Assert.True(service.isInitialize);
			service.UnloadService();
			Assert.Equal(1, unloads);
			Assert.False(service.isInitialize);
		}
		
		[Fact]
		public void InitializeServicesReportsAndSkipsAFailingService()
		{
			CountingService started = new CountingService();
			// Started before the manager runs, so Starts staying at 1 shows that
			// InitializeServices skips an already initialized service.
			started.InitializeService();
			CountingService after = new CountingService();
			TestManager manager = new TestManager(started, new FailingService(), after);
			bool shown = false;
			// The failing start is expected to open a form; the timer records that and closes the
			// first open form so that InitializeServices can return.
			Timer timer = new Timer();
			timer.Tick += delegate {
				if (Application.OpenForms.Count > 0) {
					shown = true;
					Application.OpenForms[0].Close();
				}
			};
			timer.Start();
			manager.InitializeServices();
			timer.Stop();
			Assert.True(shown);
			Assert.Equal(1, started.Starts);
			Assert.True(after.isInitialize);
			Assert.True(manager.isInitialize);
		}
		
		[Fact]
		public void GetServiceFindsTheFirstAssignableServiceAndCachesIt()
		{
			FailingService failing = new FailingService();
			CountingService counting = new CountingService();
			OtherService other = new OtherService();
			TestManager manager = new TestManager(failing, counting, other);
			// failing is first in registration order and derives from AbstractService, so it is
			// returned ahead of the later services.
			Assert.Same(failing, manager.GetService(typeof(AbstractService)));
			Assert.Same(counting, manager.GetService(typeof(ITool)));
			Assert.Same(counting, manager.GetService(typeof(ITool)));
			// counting comes earlier but is not an OtherService, so the lookup passes over it.
			Assert.Same(other, manager.GetService(typeof(OtherService)));
			Assert.Null(manager.GetService(typeof(Form)));
		}
		
		[Fact]
		public void UnloadedServicesStartAgainAndDisposeSwallowsErrors()
		{
			CountingService first = new CountingService();
			CountingService second = new CountingService();
			TestManager manager = new TestManager(first, second);
			manager.InitializeServices();
			manager.UnloadAllServices();
			Assert.False(first.isInitialize || second.isInitialize);
			manager.InitializeServices();
			Assert.Equal(2, second.Starts);
			// FailingService throws on unload; Dispose must not rethrow and must still unload
			// first.
			new TestManager(first, new FailingService()).Dispose();
			Assert.False(first.isInitialize);
		}
	}
}
