// Plays iikoFront's part, and no more: loads the plug-in, waits for a line, then unloads it.
// Arguments: terminal name, restaurant name, department code.
using System;
using Resto.Front.Api;

PluginContext.Log = new ConsoleLog();
// Set both before the plug-in is built, since it asks the host for its terminal at start; fewer
// than three arguments throw here.
PluginContext.Operations = new Host(new Terminal(Guid.NewGuid(), args[0]), new Restaurant(args[1], args[2]));
var plugin = new Plugin.EntryPoint();
// With input closed, this returns at once and the plug-in unloads.
Console.ReadLine();
plugin.Dispose();

class ConsoleLog : ILog
{
    public void Info(string message) => Console.WriteLine("INFO " + message);
    public void Warn(string message) => Console.WriteLine("WARN " + message);
    public void Error(string message) => Console.WriteLine("ERROR " + message);
    public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + Environment.NewLine + exception);
}

record Terminal(Guid Id, string Name) : ITerminal;
record Restaurant(string Name, string DepartmentCode) : IRestaurant;

class Host(ITerminal terminal, IRestaurant restaurant) : IOperationService
{
    public ITerminal GetHostTerminal() => terminal;
    public IRestaurant GetHostRestaurant() => restaurant;
}
