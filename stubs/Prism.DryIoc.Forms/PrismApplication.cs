// Stands in for Prism (Prism.DryIoc.Forms): application base and registry, written from the app's calls.
using System;
using System.Collections.Generic;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
    }

    public abstract class PrismApplicationBase : Application
    {
        protected INavigationService NavigationService { get; }

        /// <summary>
        /// The initializer is ignored and its interface here declares no members, unlike Prism,
        /// where IPlatformInitializer.RegisterTypes receives the container registry during
        /// start-up.
        /// </summary>
        protected PrismApplicationBase(IPlatformInitializer initializer)
        {
            var registry = new ContainerRegistry();
            NavigationService = new PageNavigationService(this, registry.Views, null);
            ModalPopped += (s, e) => PageNavigationService.Popped(this, e.Modal);
            RegisterTypes(registry);
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer = null) : base(initializer)
        {
        }
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterForNavigation<TView>() where TView : Page;
        void RegisterForNavigation<TView, TViewModel>() where TView : Page;
    }

    internal class ContainerRegistry : IContainerRegistry
    {
        // Page name -> view type and view model type (null: the page keeps its inherited BindingContext).
        internal readonly Dictionary<string, (Type View, Type Model)> Views = new Dictionary<string, (Type, Type)>();

        public void RegisterForNavigation<TView>() where TView : Page => Views[typeof(TView).Name] = (typeof(TView), null);

        public void RegisterForNavigation<TView, TViewModel>() where TView : Page => Views[typeof(TView).Name] = (typeof(TView), typeof(TViewModel));
    }
}
