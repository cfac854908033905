// Example host: a console program that does the point-of-sale host's part for the plug-in and no more.
// Arguments: terminal name, restaurant name, department code. Each input line "NUMBER STATUS" raises
// an order change; at the end of input the plug-in is disposed.
using System;
using System.IO;
using System.Reactive.Subjects;
using Plugin;
using Resto.Front.Api;

public class Host : ILog, IOperationService, INotificationService
{
    public readonly Subject<Order> Orders = new Subject<Order>();
    private readonly TextWriter output;
    private readonly string[] args;

    public Host(TextWriter output, params string[] args)
    {
        this.output = output;
        this.args = args;
    }

    /// <summary>
    /// Sets the host's services and creates the plug-in, as the host does once its licence check has passed.
    /// </summary>
    public EntryPoint Load()
    {
        PluginContext.Log = this;
        PluginContext.Operations = this;
        PluginContext.Notifications = this;
        return new EntryPoint();
    }

    public void Info(string message) => output.WriteLine("INFO " + message);
    public void Warn(string message) => output.WriteLine("WARN " + message);
    public void Error(string message) => output.WriteLine("ERROR " + message);
    public void Error(string message, Exception exception) => Error(message + Environment.NewLine + exception);

    public Terminal GetHostTerminal() => new Terminal(Guid.Empty, args[0]);
    public Restaurant GetHostRestaurant() => new Restaurant(args[1], args[2]);
    public virtual object GetHostDeliverySettings() => new object();
    public virtual Guid GetHostAgentId() => Guid.Empty;
    public object GetHostTerminalPointsOfSale() => new object();
    public object GetHostTerminalSettings() => new object();
    public object GetHostTerminalsGroup() => new object();
    public object GetDeliverySection() => new object();
    public virtual IObservable<Order> OrderChanged => Orders;

    public static void Main(string[] args)
    {
        var host = new Host(Console.Out, args);
        using (host.Load())
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Split(' ', 2);
                host.Orders.OnNext(new Order(int.Parse(parts[0]), parts[1]));
            }
        }
    }
}
