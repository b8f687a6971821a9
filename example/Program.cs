/*
 * Turns each command-line word into a service registered on a WordManager; words ending in "!"
 * become services whose startup throws. Main initializes all services, then asks the manager for a
 * service of each of the two word types and prints its name or "none", disposing the manager when
 * done.
 */
using System;
using ZalmeDor.Core.Services;

class WordService : AbstractService
{
	public readonly string Name;
	
	public WordService(string name)
	{
		Name = name;
		Initialize += delegate { Console.WriteLine(Name + ": Initialize"); };
		Unload += delegate { Console.WriteLine(Name + ": Unload"); };
	}
}

class FailingService : WordService
{
	public FailingService(string name) : base(name) {}
	
	public override void InitializeService()
	{
		throw new Exception(Name + " failed to start");
	}
}

class WordManager : ServiceManager
{
	public WordManager(string[] words)
	{
		foreach (string word in words) {
			AddService(word.EndsWith("!") ? new FailingService(word) : new WordService(word));
		}
	}
}

static class Program
{
	static void Main(string[] args)
	{
		using (WordManager manager = new WordManager(args)) {
			manager.InitializeServices();
			foreach (Type type in new Type[] { typeof(WordService), typeof(FailingService) }) {
				WordService found = (WordService)manager.GetService(type);
				Console.WriteLine(type.Name + ": " + (found == null ? "none" : found.Name));
			}
		}
	}
}
