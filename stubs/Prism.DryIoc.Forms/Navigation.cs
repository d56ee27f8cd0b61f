// Stands in for Prism (Prism.DryIoc.Forms): page navigation and its parameters, written from the app's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task NavigateAsync(string name);
        Task NavigateAsync(string name, INavigationParameters parameters);
        Task GoBackAsync();
    }

    public static class NavigationServiceExtensions
    {
        public static Task NavigateAsync(this INavigationService service, string name, params (string Key, object Value)[] parameters)
        {
            var list = new NavigationParameters();
            foreach (var (key, value) in parameters)
                list.Add(key, value);
            return service.NavigateAsync(name, list);
        }
    }

    public interface INavigationParameters
    {
        int Count { get; }
        object this[string key] { get; }
    }

    public class NavigationParameters : INavigationParameters, IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public int Count => values.Count;

        public object this[string key] => values.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// A key given twice throws here because the values are a dictionary. Prism's
        /// NavigationParameters keeps a list of pairs, so it accepts repeated keys and its indexer
        /// returns the first.
        /// </summary>
        public void Add(string key, object value) => values.Add(key, value);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(INavigationParameters parameters);
        void OnNavigatedFrom(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    // A navigation service bound to one page (the page whose view model it was given to), or to the application when page is null.
    internal class PageNavigationService : INavigationService
    {
        static readonly ConditionalWeakTable<Page, object> Models = new ConditionalWeakTable<Page, object>();
        static bool replacing;
        readonly Application app;
        readonly Dictionary<string, (Type View, Type Model)> views;
        readonly Page page;

        internal PageNavigationService(Application app, Dictionary<string, (Type View, Type Model)> views, Page page)
        {
            this.app = app;
            this.views = views;
            this.page = page;
        }

        public Task NavigateAsync(string name) => NavigateAsync(name, null);

        // "X" pushes X; "NavigationPage/X" becomes the Detail of a FlyoutPage or is shown modally;
        // "/A/B/C" (or any first navigation) replaces MainPage. A NavigationPage holds all the pages after it,
        // a FlyoutPage gets the rest as its Detail. Only the last page receives the parameters.
        public async Task NavigateAsync(string name, INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            var pages = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Create).ToList();
            var given = pages.Select(p => p == pages.Last() ? parameters : new NavigationParameters()).ToList();
            for (var i = 0; i < pages.Count; i++)
                (Model(pages[i]) as IInitialize)?.Initialize(given[i]);
            var target = await Assemble(pages, 0);
            var left = Shown(app);
            var from = page ?? left;
            (Model(left) as INavigationAware)?.OnNavigatedFrom(parameters);
            if (name.StartsWith("/") || app.MainPage == null)
            {
                var old = app.MainPage;
                replacing = true;
                try
                {
                    while (old != null && old.Navigation.ModalStack.Count > 0)
                        Leave(await old.Navigation.PopModalAsync(false));
                }
                finally
                {
                    replacing = false;
                }
                app.MainPage = target;
                Leave(old);
            }
            else if (from is FlyoutPage flyout)
            {
                var old = flyout.Detail;
                flyout.Detail = target;
                flyout.IsPresented = false;
                Leave(old);
            }
            else if (!(target is NavigationPage) && from.Parent is NavigationPage navigation)
                await navigation.PushAsync(target);
            else
                await app.MainPage.Navigation.PushModalAsync(target);
            for (var i = 0; i < pages.Count; i++)
                (Model(pages[i]) as INavigationAware)?.OnNavigatedTo(given[i]);
        }

        /// <summary>
        /// When there is nothing to go back to, this does nothing and reports nothing. Prism
        /// returns a result marked as failed.
        /// </summary>
        public async Task GoBackAsync()
        {
            var from = page ?? Shown(app);
            var container = from.Parent as NavigationPage;
            if (container?.Navigation.NavigationStack.Count > 1)
                await container.PopAsync();
            else if (app.MainPage.Navigation.ModalStack.Contains(container ?? from))
                await app.MainPage.Navigation.PopModalAsync();
        }

        // Raised for every pop (GoBackAsync, the hardware back button, the app's own PopModalAsync):
        // the page left is told and destroyed, the page revealed is told it is shown again.
        internal static void Popped(Application app, Page popped)
        {
            if (replacing)
                return;
            (Model(Shown(popped)) as INavigationAware)?.OnNavigatedFrom(new NavigationParameters());
            Leave(popped);
            (Model(Shown(app)) as INavigationAware)?.OnNavigatedTo(new NavigationParameters());
        }

        Page Create(string name)
        {
            var (viewType, modelType) = views[name];
            var view = (Page)Activator.CreateInstance(viewType, true);
            if (modelType != null)
            {
                var service = new PageNavigationService(app, views, view);
                var model = Activator.CreateInstance(modelType, service);
                Models.Add(view, model);
                view.BindingContext = model;
            }
            if (view is NavigationPage navigation)
                navigation.Popped += (s, e) => Popped(app, e.Page);
            return view;
        }

        static async Task<Page> Assemble(List<Page> pages, int index)
        {
            var first = pages[index];
            if (first is NavigationPage navigation)
                foreach (var next in pages.Skip(index + 1))
                    await navigation.PushAsync(next, false);
            else if (first is FlyoutPage flyout && index + 1 < pages.Count)
                flyout.Detail = await Assemble(pages, index + 1);
            return first;
        }

        /// <summary>
        /// Only the view model is looked up, so a page that itself implements INavigationAware,
        /// IInitialize or IDestructible is never called. Prism invokes these on the page as well as
        /// on its BindingContext.
        /// </summary>
        static object Model(Page page) => page != null && Models.TryGetValue(page, out var model) ? model : null;

        // The page the user sees: top of the modal stack or MainPage, down through NavigationPage and FlyoutPage detail.
        static Page Shown(Application app)
        {
            var modals = app.MainPage?.Navigation.ModalStack;
            return Shown(modals?.Count > 0 ? modals.Last() : app.MainPage);
        }

        static Page Shown(Page page) => page is NavigationPage navigation ? Shown(navigation.CurrentPage) : page is FlyoutPage flyout ? Shown(flyout.Detail) : page;

        // Destroys the view models of a page removed for good, with everything it holds.
        static void Leave(Page page)
        {
            if (page is NavigationPage navigation)
                foreach (var child in navigation.Navigation.NavigationStack.ToList())
                    Leave(child);
            else if (page is FlyoutPage flyout)
                Leave(flyout.Detail);
            (Model(page) as IDestructible)?.Destroy();
        }
    }
}
