// Stand-in for the PureMVC framework: a small working replacement written for this project.
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Interfaces
{
    public interface INotification
    {
        string Name { get; }
        object Body { get; }
    }

    public interface IMediator
    {
        string MediatorName { get; }
        IList<string> ListNotificationInterests();
        void HandleNotification(INotification notification);
    }

    public interface IProxy
    {
        string ProxyName { get; }
    }
}

namespace PureMVC.Patterns
{
    public class Notification : INotification
    {
        public Notification(string name, object body = null)
        {
            Name = name;
            Body = body;
        }

        public string Name { get; }
        public object Body { get; }
    }

    /// <summary>The one facade of the program: mediators, proxies and notification dispatch.</summary>
    public class Facade
    {
        private static readonly Facade _instance = new Facade();

        private readonly Dictionary<string, IMediator> _mediators = new Dictionary<string, IMediator>();
        private readonly Dictionary<string, IProxy> _proxies = new Dictionary<string, IProxy>();
        // Notification name -> interested mediators, in the order they registered.
        private readonly Dictionary<string, List<IMediator>> _observers = new Dictionary<string, List<IMediator>>();

        public static Facade Instance => _instance;

        /// <summary>Forgets every mediator and proxy (a restart of the program).</summary>
        public static void Reset()
        {
            _instance._mediators.Clear();
            _instance._proxies.Clear();
            _instance._observers.Clear();
        }

        /// <summary>Registers the mediator under its name; one registered earlier under that name is replaced.</summary>
        public void RegisterMediator(IMediator mediator)
        {
            if (mediator == null)
                return;
            // Because any mediator already registered under this name is removed first, a second
            // registration replaces it. PureMVC instead ignores a re-registration and keeps the
            // first mediator. This stub also calls no OnRegister hook on the mediator, which
            // PureMVC does.
            RemoveMediator(mediator.MediatorName);
            _mediators[mediator.MediatorName] = mediator;

            IList<string> interests = mediator.ListNotificationInterests();
            if (interests == null)
                return;
            foreach (string name in interests)
            {
                if (!_observers.TryGetValue(name, out List<IMediator> list))
                    _observers[name] = list = new List<IMediator>();
                if (!list.Contains(mediator))
                    list.Add(mediator);
            }
        }

        public IMediator RetrieveMediator(string mediatorName) =>
            mediatorName != null && _mediators.TryGetValue(mediatorName, out IMediator mediator) ? mediator : null;

        private void RemoveMediator(string mediatorName)
        {
            IMediator mediator = RetrieveMediator(mediatorName);
            if (mediator == null)
                return;
            _mediators.Remove(mediatorName);
            foreach (List<IMediator> list in _observers.Values)
                list.Remove(mediator);
        }

        /// <summary>
        /// Unlike PureMVC, which calls OnRegister on each proxy it registers, this stub only stores
        /// the proxy under its name.
        /// </summary>
        public void RegisterProxy(IProxy proxy) => _proxies[proxy.ProxyName] = proxy;

        public IProxy RetrieveProxy(string proxyName) =>
            proxyName != null && _proxies.TryGetValue(proxyName, out IProxy proxy) ? proxy : null;

        /// <summary>Calls HandleNotification on every mediator interested in the name, in registration order.</summary>
        public void SendNotification(string name, object body = null)
        {
            if (name == null || !_observers.TryGetValue(name, out List<IMediator> list))
                return;
            // Handlers may register mediators or send notifications: dispatch over a snapshot.
            INotification notification = new Notification(name, body);
            foreach (IMediator mediator in list.ToArray())
                mediator.HandleNotification(notification);
        }
    }

    public class Mediator : IMediator
    {
        protected string m_mediatorName;
        protected object m_viewComponent;

        public string MediatorName => m_mediatorName;

        public object ViewComponent
        {
            get => m_viewComponent;
            set => m_viewComponent = value;
        }

        protected Facade Facade => Facade.Instance;

        public virtual IList<string> ListNotificationInterests() => new List<string>();

        public virtual void HandleNotification(INotification notification) { }

        public void SendNotification(string name, object body = null) => Facade.Instance.SendNotification(name, body);
    }

    public class Proxy : IProxy
    {
        public Proxy(string proxyName)
        {
            ProxyName = proxyName;
        }

        public string ProxyName { get; }
    }
}
