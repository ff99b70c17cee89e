namespace GalraLio.MyGym.View.UI.Windows
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;

	using LogicUltimateShop = GalraLio.MyGym.Logic.Shop.Facade.LogicUltimateShop;

	using UnityWeld.Binding;

	/// <summary>
	/// Абстрактные отображения категории магазина основные представления.
	/// </summary>
	[Binding]
    public abstract class ShopCategoryViewModel : INotifyPropertyChanged
    {
        #region Поля

        /// <summary>
        /// Hidden from the debugger view; HasUpdates shows the same value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool hasUpdates;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isLocked;
        #endregion
        #region Свойства
        #region Абстрактные

        /// <summary>
        /// Gets тип категории.
        /// </summary>
		public abstract ShopItemType Type { get; }

        /// <summary>
        /// Gets заголовок категории.
        /// </summary>
		public abstract string WindowTitle { get; }

        #endregion
        #region Привязка данных

        /// <summary>
        /// Gets or sets значение, указывающее было с момента открытия окна присоединено ли к категории новое обновление.
        /// </summary>
        [Binding]
        public bool HasUpdates
        {
            [DebuggerStepThrough]
            get { return this.hasUpdates; }
            [DebuggerStepThrough]
            set
            {
                // Setting the same value again returns early, so the bound interface gets no
                // notification and doesn't refresh for nothing.
                if (this.hasUpdates == value)
                {
                    return;
                }

                // The field is assigned before the event is raised, so handlers that read the
                // property see the new value.
                this.hasUpdates = value;
				// The string must match the property name exactly, or UnityWeld bindings on
				// HasUpdates won't update. Renaming the property without changing this string
				// silently breaks the binding.
				this.OnPropertyChanged("HasUpdates");
			}
        }

        /// <summary>
        /// Gets or sets значение указывающее что категории заблокирована.
        /// </summary>
        [Binding]
        public bool IsLocked
        {
            [DebuggerStepThrough]
            get { return this.isLocked; }
            [DebuggerStepThrough]
            set
            {
                if (this.isLocked == value)
                {
                    return;
                }

                this.isLocked = value;
				// The name must match IsLocked for the binding to pick up the change.
				this.OnPropertyChanged("IsLocked");
			}
        }
        #endregion
        #endregion
        #region Явные интерфейсы

        /// <summary>
        /// Событие изменения свойств.
        /// </summary>
        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Методы


        #region Служебные

        /// <summary>
        /// Получить список предметов.
        /// </summary>
        /// <param name="window">окно.</param>
        /// <param name="shop">логика магазина.</param>
        /// <returns>список предметов.</returns>
		public abstract List<ShopItemViewModel> GetItems(ShopWindowViewModel window, LogicUltimateShop shop);
        #endregion

        /// <summary>
        /// Изменение свойства.
        /// </summary>
        /// <param name="propertyName">имя свойства.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
			// Copying the event to a local first means that a handler removed between the null
			// check and the call can't turn the call into a null dereference. With no subscribers,
			// nothing is raised.
			var handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
        #endregion
    }
}
