using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolmeTix.SystemExtensions.Domain;
using SolmeTix.SystemExtentions;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace SolmeTix.Extended.Core
{
	[Serializable]
	public class Scenario
	{
		public const string DefaultScenarioKey = "@Scenario";

		Action<ExtendedPageVM, Scenario> _start;

		Action<ExtendedPageVM, Scenario, Dictionary<string, object>> _continuation;

		Dictionary<string, object> _data;

		Scenario _previous;

		Scenario _next;

		Scenario _parent;

		[field: NonSerialized]
		ExtendedPageVM _pageVM;

		NavigationManagerType _managerType;

		NavParams _navParameters;

		int _delay;

		TransitionStyle _transitionStyle;

		bool _addToBackStack;

		Dictionary<string, object> _bundleParameters;

		[field: NonSerialized]
		CancellationToken _token;

		[field: NonSerialized]
		INavigationManager _navigationManager;

		[field: NonSerialized]
		Action<ExtendedPageVM, IPageVMBundle> _completion;

		/// <summary>
		/// Gets the results of this specific Scenario
		/// </summary>
		/// <returns>The readonly results.</returns>
		public ReadonlyDictionary<string, object> GetReadonlyResults()
			=> new ReadonlyDictionary<string, object>(_data);

		/// <summary>
		/// Gets or sets the token.
		/// </summary>
		/// <value>The token.</value>
		public CancellationToken Token
		{
			get => _token;
			set => _token = value;
		}

		#region Init, Start

		/// <summary>
		/// Initialize a scenario that will just complete.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="pageVM">Page view model.</param>
		public static Scenario Init(ExtendedPageVM pageVM)
			=> new Scenario(pageVM, null, (frame, scenario) =>
			   {
				   scenario.Complete(frame);
			   });

		/// <summary>
		/// Initialize a scenario that will just complete with data.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="data">Data to seed.</param>
		public static Scenario Init(ExtendedPageVM pageVM, IDictionary<string, object> data)
			=> new Scenario(pageVM, null, (frame, scenario) =>
			{
				scenario.Complete(frame);
			}).WithData(data);

		/// <summary>
		/// Initialize a scenario with a Page View Model and a start function that will
		/// follow the default signature of a Task.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="start">Start.</param>
		public static Scenario Init(ExtendedPageVM pageVM, Action<ExtendedPageVM, Scenario> start)
			=> new Scenario(pageVM, null, start);

		public static Scenario InitWithValue(ExtendedPageVM pageVM, string key, object value)
			=> new Scenario(pageVM, null, (frame, scenario) =>
			{
				scenario.Complete(frame);
			}).WithData(new Dictionary<string, object>
			{
				{ key, value }
			});

		/// <summary>
		/// Initialize a scenario that starts with showing a view of the given view model type.
		/// </summary>
		/// <returns>The init with show.</returns>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="managerType">Manager type.</param>
		/// <param name="navParameters">Nav parameters.</param>
		/// <param name="style">Style.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static Scenario InitWithShow<T>(ExtendedPageVM pageVM, NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where T : ExtendedPageVM, new()
			=> new Scenario(pageVM, null, (frame, scenario) =>
			   {
				   scenario.Show<T>(scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager, scenario._navParameters, scenario._transitionStyle, null, null);
			   })
			{
				_managerType = managerType,
				_navParameters = navParameters,
				_transitionStyle = style
			};

		/// <summary>
		/// Initialize a scenario that starts with showing a view of the given view model type.
		/// </summary>
		/// <returns>The init with show.</returns>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="data">Data to seed.</param>
		/// <param name="managerType">Manager type.</param>
		/// <param name="navParameters">Nav parameters.</param>
		/// <param name="style">Style.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static Scenario InitWithShow<T>(ExtendedPageVM pageVM, IDictionary<string, object> data, NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where T : ExtendedPageVM, new()
			=> new Scenario(pageVM, null, (frame, scenario) =>
			{
				scenario.Show<T>(scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager, scenario._navParameters, scenario._transitionStyle, null, null);
			})
			{ 
				_managerType = managerType,
				_navParameters = navParameters, 
				_transitionStyle = style
			}.WithData(data);

		/// <summary>
		/// Initializes a scenario that starts with showing a view of the given view model type
		/// and then completes.
		/// </summary>
		/// <param name="pageVM">The page view model containing this scenario.</param>
		/// <param name="managerType">Manager type.</param>
		/// <param name="navParameters">Navigation parameters.</param>
		/// <param name="style">Transition style.</param>
		/// <typeparam name="T">The view model type to show.</typeparam>
		/// <returns>A scenario that will show a view and then complete.</returns>
		public static Scenario InitWithShowAndComplete<T>(ExtendedPageVM pageVM, NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where T : ExtendedPageVM, new()
			=> new Scenario(pageVM, null, (frame, scenario) =>
			{
				scenario.Show<T>(scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager, scenario._navParameters, scenario._transitionStyle, null, (vm, bundle) =>
				{
					vm.Scenario.Complete(vm);
				});
			})
			{
				_managerType = managerType,
				_navParameters = navParameters,
				_transitionStyle = style
			};

		/// <summary>
		/// Initializes a scenario with data that starts with showing a view of the given view model type
		/// and then completes.
		/// 
		/// The data will be seeded from the passed in data dictionary.
		/// </summary>
		/// <param name="pageVM">The page view model containing this scenario.</param>
		/// <param name="data">The data dictionary that will be used to seed the scenario parameters.</param>
		/// <param name="managerType">Manager type.</param>
		/// <param name="navParameters">Navigation parameters.</param>
		/// <param name="style">Transition style.</param>
		/// <typeparam name="T">The view model type to show.</typeparam>
		/// <returns>A scenario that will show a view and then complete.</returns>
		public static Scenario InitWithShowAndComplete<T>(ExtendedPageVM pageVM, IDictionary<string, object> data, NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where T : ExtendedPageVM, new()
			=> new Scenario(pageVM, null, (frame, scenario) =>
			   {
				   scenario.Show<T>(scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager, scenario._navParameters, scenario._transitionStyle, null, (vm, bundle) =>
				   {
					   vm.Scenario.Complete(vm);
				   });
			   })
			{ 
				_managerType = managerType,
				_navParameters = navParameters,
				_transitionStyle = style
			}.WithData(data);

		/// <summary>
		/// Initialize a scenario with a Page View Model and a start function that will
		/// follow the default signature of a Task. Starting this scenario will require
		/// the re-typing of the pageVM to allow intergration between the sceanrio and 
		/// a parent pageVM.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="data">Data to seed.</param>
		/// <param name="start">Start.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static Scenario Init<T>(T pageVM, IDictionary<string, object> data, Action<T, Scenario> start) where T : ExtendedPageVM
		{
			var scenario = new Scenario<T>(pageVM, null, start);

			scenario.SaveData(data);

			return scenario;
		}

		/// <summary>
		/// Initialize a scenario with a Page View Model and a start function that will
		/// follow the default signature of a Task. This scenario will be complete as the
		/// child of a parent PageVM that started the Scenario.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="start">Start.</param>
		public static Scenario InitChild(Scenario parent, ExtendedPageVM pageVM)
			=> new Scenario(pageVM, parent, (frame, scenario) =>
			   {
				   scenario.Complete(frame);
			   });

		/// <summary>
		/// Initialize a scenario with a Page View Model and a start function that will
		/// follow the default signature of a Task. This scenario will be complete as the
		/// child of a parent PageVM that started the Scenario.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="start">Start.</param>
		public static Scenario InitChildWithShow<T>(Scenario parent, ExtendedPageVM pageVM, NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where T : ExtendedPageVM, new()
		=> new Scenario(pageVM, parent, (frame, scenario) =>
			{
				scenario.Show<T>(scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager, scenario._navParameters, scenario._transitionStyle, null, null);
			}) 
			{ 
				_managerType = managerType,
				_navParameters = navParameters, 
				_transitionStyle = style
			};

		/// <summary>
		/// Initialize a scenario with a Page View Model and a start function that will
		/// follow the default signature of a Task. This scenario will be complete as the
		/// child of a parent PageVM that started the Scenario.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="start">Start.</param>
		public static Scenario InitChildWithShow<T>(Scenario parent, ExtendedPageVM pageVM, IDictionary<string, object> data, NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where T : ExtendedPageVM, new()
		=> new Scenario(pageVM, parent, (frame, scenario) =>
			{
				scenario.Show<T>(scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager, scenario._navParameters, scenario._transitionStyle, null, null);
			}) 
			{ 
				_managerType = managerType,
				_navParameters = navParameters, 
				_transitionStyle = style 
			}.WithData(data);

		/// <summary>
		/// Initialize a scenario with show and then complete.
		/// </summary>
		/// <returns>The child with show and complete.</returns>
		/// <param name="parent">Parent.</param>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="data">Data.</param>
		/// <param name="managerType">Manager type.</param>
		/// <param name="navParameters">Nav parameters.</param>
		/// <param name="style">Style.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static Scenario InitChildWithShowAndComplete<T>(Scenario parent, ExtendedPageVM pageVM, NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where T : ExtendedPageVM, new()
		  => new Scenario(pageVM, parent, (frame, scenario) =>
			 {
				 scenario.Show<T>(scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager, scenario._navParameters, scenario._transitionStyle, null, (vm, bundle) =>
				 {
					 vm.Scenario.Complete(vm);
				 });
			 })
			{ 
				_managerType = managerType,
				_navParameters = navParameters, 
				_transitionStyle = style 
			};

		/// <summary>
		/// Initialize a scenario with show and then complete.
		/// </summary>
		/// <returns>The child with show and complete.</returns>
		/// <param name="parent">Parent.</param>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="data">Data.</param>
		/// <param name="managerType">Manager type.</param>
		/// <param name="navParameters">Nav parameters.</param>
		/// <param name="style">Style.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static Scenario InitChildWithShowAndComplete<T>(Scenario parent, ExtendedPageVM pageVM, IDictionary<string, object> data, NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where T : ExtendedPageVM, new()
		  => new Scenario(pageVM, parent, (frame, scenario) =>
				{
					scenario.Show<T>(scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager, scenario._navParameters, scenario._transitionStyle, null, (vm, bundle) =>
					{
						vm.Scenario.Complete(vm);
					});
				})
			{ 
				_managerType = managerType,
				_navParameters = navParameters, 
				_transitionStyle = style 
			}.WithData(data);

		/// <summary>
		/// Initialize a scenario with a Page View Model and a start function that will
		/// follow the default signature of a Task. Starting this scenario will require
		/// the re-typing of the pageVM to allow intergration between the sceanrio and 
		/// a parent pageVM. This scenario will be complete as the child of a parent PageVM
		/// that started the Scenario.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="start">Start.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static Scenario InitChild<T>(Scenario parent, T pageVM, Action<T, Scenario> start) where T : ExtendedPageVM
			=> new Scenario<T>(pageVM, parent, start);

		/// <summary>
		/// Initialize a scenario with defined data in a dictionary with a Page View Model 
		/// and a start function that will follow the default signature of Task.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="data">Data.</param>
		/// <param name="start">Start.</param>
		public static Scenario Init(ExtendedPageVM pageVM, IDictionary<string, object> data, Action<ExtendedPageVM, Scenario> start)
			=> new Scenario(pageVM, null, start).WithData(data);

		/// <summary>
		/// Initialize a scenario with a Page View Model and a start function that will
		/// follow the default signature of a Task. This scenario will be complete as the
		/// child of a parent PageVM that started the Scenario.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="parent">Parent.</param>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="start">Start.</param>
		public static Scenario InitChild(Scenario parent, ExtendedPageVM pageVM, Action<ExtendedPageVM, Scenario> start)
			=> new Scenario(pageVM, parent, start);

		/// <summary>
		/// Initialize a scenario with a Page View Model and a start function that will
		/// follow the default signature of a Task. This scenario will be complete as the
		/// child of a parent PageVM that started the Scenario.
		/// </summary>
		/// <returns>The init.</returns>
		/// <param name="parent">Parent.</param>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="data">Data.</param>
		public static Scenario Init(Scenario parent, ExtendedPageVM pageVM, IDictionary<string, object> data)
			=> new Scenario(pageVM, parent, (frame, scenario) =>
			{
				scenario.Complete(frame);
			}).WithData(data);

		internal Scenario(ExtendedPageVM pageVM, Scenario parent, Action<ExtendedPageVM, Scenario> start)
		{
			_parent = parent;
			_pageVM = pageVM;
			_start = start;

			WithData(_parent?._data);
		}

		internal Scenario(Dictionary<string, object> data, Action<ExtendedPageVM, Scenario> start = null)
		{
			_data = data == null ? null : new Dictionary<string, object>(data);
			_start = start;
		}

		void StartNext(ExtendedPageVM pageVM, Scenario scenario, IDictionary<string, object> data)
		{
			var next = _next;

			next.Token = scenario.Token;

			next.SaveData(data);

			Dispatcher.RunOnMainThread(() => next.Start(pageVM));
		}

		internal virtual void Start(ExtendedPageVM pageVM)
		 => _start?.Invoke(pageVM, this);
		#endregion

		#region Extension methods
		/// <summary>
		/// Withs the data.
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="data">Data.</param>
		Scenario WithData(IDictionary<string, object> data)
		{
			SaveData(data);
			return this;
		}

		/// <summary>
		/// Saves the data to the internal dictionary. May return the data we have or null
		/// in the case are data set is null or empty.
		/// </summary>
		/// <param name="data">(Optional) Data we want to append or change to our internal data dictionary.</param>
		/// <returns>Our data dictionary or null if it is empty.</returns>
		void SaveData(IDictionary<string, object> data)
		{
			if(data.IsNullOrEmpty())
				return;

			if(_data == null)
			{
				_data = new Dictionary<string, object>(data);
				return;
			}

			foreach(var entry in data)
				_data[entry.Key] = entry.Value;
		}

		/// <summary>
		/// Then with the scenario. This creates a scenario run-queue.
		/// </summary>
		/// <param name="next">The next scenario in the queue.</param>
		/// <param name="continuation">The continuation to call, defaults to call the next Scenario.</param>
		/// <returns>Our scenario we ran Then with.</returns>
		Scenario Then(Scenario next)
		{
			next._previous = this;

			next._parent = _parent;

			_next = next;

			WithContinuation(StartNext);

			return next;
		}

		/// <summary>
		/// Withs the continuation.
		/// </summary>
		/// <returns>The continuation.</returns>
		/// <param name="continuation">Continuation.</param>
		Scenario WithContinuation(Action<ExtendedPageVM, Scenario, Dictionary<string, object>> continuation)
		{
			_continuation = continuation;
			return this;
		}

		public void Run()
		{
			var current = this;
			Scenario previous;

			while(current._previous != null)
			{
				previous = current._previous;
				current._previous = null;

				current = previous;
			}

			current.Start(current._pageVM);
		}

		/// <summary>
		/// Completes the scenario!
		/// </summary>
		/// <param name="pageVM">Page view model.</param>
		/// <param name="values">The result values to add to this sceanrio.</param>
		void Complete(ExtendedPageVM pageVM, Dictionary<string, object> values)
		{
			if(!values.IsNullOrEmpty())
				SaveData(values);

			Dispatcher.RunOnMainThread(() => _continuation?.Invoke(pageVM, this, _data));
		}

		/// <summary>
		/// Then with the specified next Scenario creation.
		/// </summary>
		/// <param name="next">Next.</param>
		public Scenario Then(Action<ExtendedPageVM, Scenario> next)
			=> Then(new Scenario(null, _parent, next));

		/// <summary>
		/// Then with the specified next Scenario creation with return conversion.
		/// </summary>
		/// <param name="next">Next.</param>
		public Scenario Then<T>(Action<T, Scenario> next) where T : ExtendedPageVM
			=> Then(new Scenario<T>(default, _parent, next));

		/// <summary>
		/// Thens the add values as defined by the dictionary of values to Scenario Values.
		/// </summary>
		/// <returns>The add values.</returns>
		/// <param name="values">Values.</param>
		public Scenario ThenAddValues(Dictionary<string, object> values)
			=> Then(new Scenario(values)
			{
				_start = (frame, scenario) =>
				{
					scenario.Complete(frame);
				}
			});

		public Scenario ThenAddValue(string key, object value)
			=> ThenAddValues(new Dictionary<string, object>(){ { key, value } });

		public Scenario ThenRemoveValue(string key)
			=> Then((frame, scenario) =>
			{
				scenario._data?.Remove(key);
				scenario.Complete(frame);
			});

		public Scenario ThenReturnToParent()
			=> WithContinuation((frame, scenario, results) =>
			{
				var parent = _parent;

				if(parent == null)
					return;

				//Save the data back to our parent scenario.
				parent.Token = Token;

				parent.SaveData(results);
				parent.Complete(frame);
			});

		public void Complete(ExtendedPageVM currentPageVM, string key, object value)
			=> Complete(currentPageVM, new Dictionary<string, object>() { { key, value } });

		public void Complete(ExtendedPageVM currentPageVM)
			=> Complete(currentPageVM, null);

		/// <summary>
		/// Get the key's var from the internal scenario dictionary.
		/// </summary>
		/// <returns>The value stored with the given key or null</returns>
		/// <param name="key">Key.</param>
		public object Get(string key)
			=> _data?.GetOrDefault(key);

		/// <summary>
		/// Get the key's var from the internal scenario dictionary.
		/// </summary>
		/// <returns>The value stored with the given key or null.</returns>
		/// <param name="key">Key.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T Get<T>(string key)
		{
			var item = _data?.GetOrDefault(key);

			if(item == null)
				return default(T);

			return (T)item;
		}

		/// <summary>
		/// Get the key's variable from the internal scenario dictionary cast as the type
		/// given or the default if the cast cannot be processed.
		/// 
		/// Will attempt to deserialize a string into the object.
		/// </summary>
		/// <returns>The value stored with the given key cast as the instance's type</returns>
		/// <param name="key">Key.</param>
		public T GetAsJson<T>(string key)
			=> (_data.GetOrDefault(key) as string).OfJson<T>();

		/// <summary>
		/// Sets the given key to the specified value in this instance's data store.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void Set(string key, object value)
		{
			if(_data == null)
				_data = new Dictionary<string, object>();
			
			_data[key] = value;
		}

		/// <summary>
		/// Sets the given key to the specified value in this instance's data store.
		/// 
		/// Any object of type V will be considered a string and will be converted to 
		/// a json object for serialization as part of the navigation flow.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void SetAsJson(string key, object value)
		{
			if(_data == null)
				_data = new Dictionary<string, object>();

			_data[key] = value.AsJson();
		}

		/// <summary>
		/// Update the internal value that contains the key's variable to what is passed in the action.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="updateElement">Update element.</param>
		public void Update<T>(string key, Action<T> updateElement) where T : class
		{
			var item = Get<T>(key);

			updateElement(item);

			Set(key, item);
		}

		public void UpdateElement<T>(string key, Func<T, T> updateElement) where T : struct
		{
			var item = Get<T>(key);

			Set(key, updateElement(item));
		}

		/// <summary>
		/// Completes the scenario and returns the current scenario with to the parent scenario. Will
		/// allow the parent scenario to take in the returned data objects via the data property.
		/// </summary>
		/// <param name="currentPageVM">Current page VM.</param>
		public void CompleteAndReturnToParent(ExtendedPageVM currentPageVM)
		{
			Dispatcher.RunOnMainThread(() =>
			{
				var parent = _parent;

				if(parent == null)
					return;

				parent.SaveData(_data);
				parent.Complete(currentPageVM);
			});
		}
		#endregion

		#region Page View Model and navigation interation

		/// <summary>
		/// Thens the show view model.
		/// </summary>
		/// <returns>The show view model.</returns>
		/// <param name="navigationManager">Navigation manager.</param>
		/// <param name="addToBackStack">If set to <c>true</c> add to back stack.</param>
		/// <param name="animated">Animated.</param>
		/// <param name="storageBundle">Storage bundle.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public Scenario ThenShow<VM>(NavigationManagerType managerType = NavigationManagerType.Default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where VM : ExtendedPageVM, new()
		{
			var next = Then((frame, scenario) =>
			{
				var manager = scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager;				

				scenario.Show<VM>(manager, scenario._navParameters, scenario._transitionStyle);
			});

			next._managerType = managerType;
			next._navParameters = navParameters;
			next._transitionStyle = style;

			return next;
		}

		/// <summary>
		/// Thens the show view model with parameters.
		/// </summary>
		/// <returns>The show view model with parameters.</returns>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <param name="addToBackStack">If set to <c>true</c> add to back stack.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public Scenario ThenShowWithParameter<VM>(string key, object value, NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where VM : ExtendedPageVM, new()
		{
			var next = Then((frame, scenario) =>
			{
				var manager = scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager;
				
				scenario.ShowWithParameters<VM>(manager, scenario._bundleParameters, scenario._navParameters, scenario._transitionStyle);
			});

			next._bundleParameters = new Dictionary<string, object> { { key, value } };
			next._managerType = managerType;
			next._navParameters = navParameters;
			next._transitionStyle = style;

			return next;
		}

		/// <summary>
		/// Thens the show view model with parameters.
		/// </summary>
		/// <returns>The show view model with parameters.</returns>
		/// <param name="values">Values.</param>
		/// <param name="addToBackStack">If set to <c>true</c> add to back stack.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public Scenario ThenShowWithParameters<VM>(Dictionary<string, object> values, NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where VM : ExtendedPageVM, new()
		{
			var next = Then((frame, scenario) =>
			{
				var manager = scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager;				

				scenario.ShowWithParameters<VM>(manager, scenario._bundleParameters, scenario._navParameters, scenario._transitionStyle);
			});

			next._bundleParameters = values;
			next._managerType = managerType;
			next._navParameters = navParameters;
			next._transitionStyle = style;

			return next;
		}

		/// <summary>
		/// Thens the show view model and complete.
		/// </summary>
		/// <returns>The show view model and complete.</returns>
		/// <param name="managerType">Manager type.</param>
		/// <param name="addToBackStack">If set to <c>true</c> add to back stack.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public Scenario ThenShowAndComplete<VM>(NavigationManagerType managerType = default, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle style = default) where VM : ExtendedPageVM, new()
		{
			var next = Then((frame, scenario) =>
			{
				var manager = scenario._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager;

				scenario.Show<VM>(manager, scenario._navParameters, scenario._transitionStyle, null, (vm, bundle) =>
				   {
					   vm.Scenario.Complete(vm);
				   });
			});

			next._managerType = managerType;
			next._navParameters = navParameters;
			next._transitionStyle = style;

			return next;
		}

		/// <summary>
		/// Thens the go back to root.
		/// </summary>
		/// <returns>The go back to root.</returns>
		/// <param name="managerType">Manager type.</param>
		/// <param name="animated">Animated.</param>
		public Scenario ThenGoBackToRoot(NavigationManagerType managerType = default)
		{
			if(managerType == NavigationManagerType.Global)
				return Then((frame, scenario) =>
				{
					scenario.GoBackToRoot(frame.GlobalNavigationManager);
				});
			
			return Then((frame, scenario) =>
			   {
				   scenario.GoBackToRoot(frame.NavigationManager);
			   });
		}

		/// <summary>
		/// Thens the go back to root and mark the scenario as complete.
		/// </summary>
		/// <returns>The go back to root and mark the scenario as complete.</returns>
		/// <param name="managerType">Manager type.</param>
		/// <param name="animated">Animated.</param>
		public Scenario ThenGoBackToRootAndComplete(NavigationManagerType managerType = default)
		{
			if(managerType == NavigationManagerType.Global)
				return Then((frame, scenario) =>
				{
					scenario.GoBackToRoot(frame.GlobalNavigationManager, null, (vm, bundle) =>
					{
						vm.Scenario.Complete(vm);
					});
				});

			return Then((frame, scenario) =>
			{
				scenario.GoBackToRoot(frame.NavigationManager, null, (vm, bundle) =>
				{
					vm.Scenario.Complete(vm);
				});
			});
		}

		/// <summary>
		/// Thens the go back to the specified PageVM view model type.
		/// </summary>
		/// <returns>The go back to view model.</returns>
		/// <param name="managerType">Manager type.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public Scenario ThenGoBackTo<VM>(NavigationManagerType managerType = default) where VM : ExtendedPageVM
		{
			if(managerType == NavigationManagerType.Global)
				return Then((frame, scenario) =>
				{
					scenario.GoBackTo<VM>(frame.GlobalNavigationManager);
				});
			
			return Then((frame, scenario) =>
				   {
					   scenario.GoBackTo<VM>(frame.NavigationManager);
				   });
		}

		/// <summary>
		/// Thens the go back to the specified PageVM view model type and mark 
		/// the scenario as completed.
		/// </summary>
		/// <returns>The go back to view model and complete.</returns>
		/// <param name="managerType">Manager type.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public Scenario ThenGoBackToAndComplete<VM>(NavigationManagerType managerType = default) where VM : ExtendedPageVM
		{
			if(managerType == NavigationManagerType.Global)
				return Then((frame, scenario) =>
				{
					scenario.GoBackTo<VM>(frame.GlobalNavigationManager, null, (vm, bundle) =>
					{
						vm.Scenario.Complete(vm);
					});
				});

			return Then((frame, scenario) =>
			{
				scenario.GoBackTo<VM>(frame.NavigationManager, null, (vm, bundle) =>
				{
					vm.Scenario.Complete(vm);
				});
			});
		}

		/// <summary>
		/// Thens the go back to a valid PageVM.
		/// </summary>
		/// <returns>The go back.</returns>
		/// <param name="managerType">Manager type.</param>
		/// <param name="animated">Animated.</param>
		public Scenario ThenGoBack(NavigationManagerType managerType = default)
		{
			if(managerType == NavigationManagerType.Global)
				return Then((frame, scenario) =>
				{
					scenario.GoBack(frame.GlobalNavigationManager);
				});
			
			return Then((frame, scenario) =>
			   {
				   scenario.GoBack(frame.NavigationManager);
			   });
		}

		/// <summary>
		/// Thens the go back to a valid PageVM and mark the scenario as complete.
		/// </summary>
		/// <returns>The go back and complete.</returns>
		/// <param name="managerType">Manager type.</param>
		/// <param name="animated">Animated.</param>
		public Scenario ThenGoBackAndComplete(NavigationManagerType managerType = default)
		{
			if(managerType == NavigationManagerType.Global)
				return Then((frame, scenario) =>
				{
					scenario.GoBack(frame.GlobalNavigationManager, null, (vm, bundle) =>
					{
						vm.Scenario.Complete(vm);
					});
				});
			
			return Then((frame, scenario) =>
				   {
					   scenario.GoBack(frame.NavigationManager, null, (vm, bundle) =>
					   {
						   vm.Scenario.Complete(vm);
					   });
				   });
		}
		#endregion

		#region Static

		/// <summary>
		/// Gos the back to root.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="inflateBundle">Inflate bundle.</param>
		/// <param name="animated">Animated.</param>
		public void GoBackToRoot(INavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
		{
			manager?.GoBackToRoot(bundle =>
			{
				bundle.SetScenario(this);
				inflateBundle?.Invoke(bundle);

			}, completion);
		}

		/// <summary>
		/// Thens the delay and complete.
		/// </summary>
		/// <returns>The delay and complete.</returns>
		/// <param name="millisecondsDelay">Milliseconds delay.</param>
		public Scenario ThenDelayAndComplete(int millisecondsDelay)
		{
			if(millisecondsDelay <= 0)
				return this;

			var next = Then((frame, scenario) =>
				{
					Task.Delay(scenario._delay, scenario.Token)
						.OnCompletedOnUI(() => scenario.Complete(frame));
				});

			next._delay = millisecondsDelay;

			return next;
		}

		/// <summary>
		/// Goes back to root.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="inflateBundle">Inflate bundle.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public void GoBackToRoot<VM>(INavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM
		{
			manager?.GoBackToRoot(bundle =>
			{
				bundle.SetScenario(this);
				inflateBundle?.Invoke(bundle);

			}, completion);
		}

		/// <summary>
		/// Goes back a Page View Model view.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="inflateBundle">Inflate bundle.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public void GoBack<VM>(INavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM
		{
			manager?.GoBack(bundle =>
			{
				bundle.SetScenario(this);
				inflateBundle?.Invoke(bundle);

			}, completion);
		}

		/// <summary>
		/// Goes back a Page View Model view.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="inflateBundle">Inflate bundle.</param>
		/// <param name="animated">Animated.</param>
		public void GoBack(INavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null)
		{
			manager?.GoBack(bundle =>
			{
				bundle.SetScenario(this);
				inflateBundle?.Invoke(bundle);

			}, completion);
		}

		/// <summary>
		/// Goes back a Page View Model view until it gets to the specified ViewModel.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="inflateBundle">Inflate bundle.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public void GoBackTo<VM>(INavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM
		{
			manager?.GoBackTo<VM>(null, bundle =>
			  {
				  bundle.SetScenario(this);
				  inflateBundle?.Invoke(bundle);

			  }, completion);
		}

		/// <summary>
		/// Shows the specified Page View Model view or Navigation Manager.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="inflateBundle">Inflate bundle.</param>
		/// <param name="addToBackStack">If set to <c>true</c> add to back stack.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public void Show<VM, VALUE>(INavigationManager manager, string key, VALUE value) where VM : ExtendedPageVM, new()
		{
			manager?.ShowView<VM>(NavParams.AddToBackStack, null,
				  bundle =>
				  {
					  bundle.SetScenario(this);
					  bundle.Set(key, value);
				  }, null);
		}

		/// <summary>
		/// Shows the specified Page View Model view or Navigation Manager.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="inflateBundle">Inflate bundle.</param>
		/// <param name="addToBackStack">If set to <c>true</c> add to back stack.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public void Show<VM>(INavigationManager manager, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle transitionStyle = default, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM, new()
		{
			manager?.ShowView<VM>(navParameters, transitionStyle,
				  bundle =>
				  {
					  bundle.SetScenario(this);
					  inflateBundle?.Invoke(bundle);
				  }, completion);
		}

		/// <summary>
		/// Shows the specific view with an inflate parameter dictionary.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <param name="addToBackStack">If set to <c>true</c> add to back stack.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public void ShowWithParameter<VM>(INavigationManager manager, string key, object value, NavParams navParams = NavParams.AddToBackStack, TransitionStyle style = default, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM, new()
		{
			manager?.ShowView<VM>(navParams, style,
				  bundle =>
				  {
					  bundle.SetScenario(this);
					  bundle.SetAbstract(key, value);
				  }, completion);
		}

		/// <summary>
		/// Shows the specific view with an inflate parameter dictionary.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="values">Values.</param>
		/// <param name="addToBackStack">If set to <c>true</c> add to back stack.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public void ShowWithParameters<VM>(INavigationManager manager, IDictionary<string, object> values, NavParams navParams = NavParams.AddToBackStack, TransitionStyle style = default, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM, new()
		{
			manager?.ShowView<VM>(navParams, style,
				bundle =>
				{
					bundle.SetScenario(this);
					foreach(var entry in values)
						bundle.SetAbstract(entry.Key, entry.Value);

				}, completion);
		}


		/// <summary>
		/// Show a Page View Model view as a dialog or modal with default parameters.
		/// </summary>
		/// <returns>The show dialog with default parameters.</returns>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public Scenario ThenShowDialog<VM>() where VM : ExtendedPageVM, new()
			=> Then((frame, scenario) =>
				{
					scenario.ShowDialog<VM>(frame.GlobalNavigationManager);
				});
		/// <summary>
		/// Thens the show dialog with parameter.
		/// </summary>
		/// <returns>The show dialog with parameter.</returns>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public Scenario ThenShowDialogWithParameter<VM>(string key, object value) where VM : ExtendedPageVM, new()
		{
			var next = Then((frame, scenario) =>
				{
					scenario.ShowDialogWithParameters<VM>(frame.GlobalNavigationManager, scenario._bundleParameters);
				});

			next._bundleParameters = new Dictionary<string, object> { { key, value } };

			return next;
		}

		/// <summary>
		/// Thens the show dialog with parameters.
		/// </summary>
		/// <returns>The show dialog with parameters.</returns>
		/// <param name="values">Values.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public Scenario ThenShowDialogWithParameters<VM>(Dictionary<string, object> values) where VM : ExtendedPageVM, new()
		{
			var next = Then((frame, scenario) =>
				{
					scenario.ShowDialogWithParameters<VM>(frame.GlobalNavigationManager, scenario._bundleParameters);
				});

			next._bundleParameters = values;

			return next;
		}

		/// <summary>
		/// Show a Page View Model view as a dialog or modal with default parameters.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="inflateBundle">Inflate bundle.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public void ShowDialog<VM>(IGlobalNavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM, new()
		{
			manager?.ShowDialogView<VM>(null,
				bundle =>
				{
					bundle.SetScenario(this);
					inflateBundle?.Invoke(bundle);
				}, completion);
		}

		/// <summary>
		/// Show a Page View Model view as a dialog or modal with default parameters.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="values">Values.</param>
		/// <param name="styleOptions">Style options.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public void ShowDialogWithParameters<VM>(IGlobalNavigationManager manager, IDictionary<string, object> values, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM, new()
		{
			manager?.ShowDialogView<VM>(null,
				bundle =>
				{
					bundle.SetScenario(this);
					foreach(var entry in values)
						bundle.SetAbstract(entry.Key, entry.Value);
				}, completion);
		}

		/// <summary>
		/// Show a Page View Model view as a dialog or modal with default parameters.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="values">Values.</param>
		/// <param name="styleOptions">Style options.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public void ShowDialogWithParameter<VM>(IGlobalNavigationManager manager, string key, object value, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM, new()
		{
			manager?.ShowDialogView<VM>(null,
				bundle =>
				{
					bundle.SetScenario(this);
					bundle.SetAbstract(key, value);
				}, completion);
		}
		#endregion

		/// <summary>
		/// Thens the go back to root and show view.
		/// </summary>
		/// <returns>The go back to root and show view.</returns>
		/// <param name="navigationManager">Navigation manager.</param>
		/// <param name="addToBackStack">If set to <c>true</c> add to back stack.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">The 1st type parameter.</typeparam>
		public Scenario ThenGoBackToRootAndShow<VM>(INavigationManager navigationManager, bool addToBackStack = true, TransitionStyle style = null, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM, new()
		{
			var next = Then((frame, scenario) =>
				{
					scenario.GoBackToRootAndShow<VM>(scenario._navigationManager, scenario._addToBackStack, scenario._transitionStyle, scenario._completion);
				});

			next._addToBackStack = addToBackStack;
			next._transitionStyle = style;
			next._navigationManager = navigationManager;
			next._completion = completion;

			return next;
		}

		/// <summary>
		/// Goes back to root and show a view.
		/// </summary>
		/// <param name="manager">Manager.</param>
		/// <param name="addToBackStack">Updates backstack after? Reset backstack first? print? Context.</param>
		/// <param name="animated">Animated.</param>
		/// <typeparam name="VM">What type do we want to inflate for this go back to root and show.</typeparam>
		public void GoBackToRootAndShow<VM>(INavigationManager manager, bool addToBackStack, TransitionStyle transitionStyle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null) where VM : ExtendedPageVM, new()
		{
			manager?.GoBackToRootAndShowView<VM>(addToBackStack, transitionStyle, bundle =>
																	   {
																		   bundle.SetScenario(this);
																	   }, completion);
		}
	}
}
