// Stand-in for office.dll (Microsoft.Office.Core) and the VSTO runtime (Microsoft.Office.Tools.Outlook,
// Microsoft.Office.Tools.Ribbon), which no registry here serves. It plays the part of the program that
// loads the add-in: a host creates the add-in with a Factory and a service provider that hands out
// Outlook's Application, starts it (Startup), asks it for its ribbon and stops it (Shutdown).
// There are no form regions here.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonFactory
    {
    }

    public abstract class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    using Microsoft.Office.Tools.Ribbon;

    public class Factory
    {
        private readonly RibbonFactory _ribbonFactory = new RibbonFactory();
        public RibbonFactory GetRibbonFactory() => _ribbonFactory;
    }

    public interface IFormRegion
    {
    }

    public abstract class FormRegionCollectionBase : List<IFormRegion>
    {
        protected FormRegionCollectionBase(IList<IFormRegion> list) : base(list)
        {
        }
    }

    public abstract class OutlookAddInBase
    {
        private readonly IServiceProvider _serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>What the host does when Outlook loads the add-in.</summary>
        public void Start()
        {
            Initialize();
            FinishInitialization();
            OnStartup();
        }

        /// <summary>What the host does when Outlook asks the add-in for its ribbon.</summary>
        public Core.IRibbonExtensibility RequestRibbonExtensibility() => CreateRibbonExtensibilityObject();

        /// <summary>What the host does when Outlook closes.</summary>
        public void Stop() => OnShutdown();

        protected virtual void Initialize() { }
        protected virtual void FinishInitialization() { }
        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);
        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
        protected virtual Core.IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

        protected T GetHostItem<T>(Type type, string name) => (T)_serviceProvider.GetService(type);

        public IList<IFormRegion> GetFormRegions() => new List<IFormRegion>();

        public object GetFormRegions(object window, Type collectionType) => Activator.CreateInstance(collectionType, GetFormRegions());
    }
}
