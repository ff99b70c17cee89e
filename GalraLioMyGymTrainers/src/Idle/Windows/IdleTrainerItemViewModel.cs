/*
 * Wraps one trainer, which may be null, for UI binding in an idle-trainer list item. It exposes a
 * presence flag, a localized level caption and the trainer itself; bound views refresh only when a
 * caller names a property in OnPropertyChanged.
 */
using System.ComponentModel;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Persons;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Trainers.Idle.Windows
{
	[Binding]
	public sealed class IdleTrainerItemViewModel : INotifyPropertyChanged
	{
		private readonly PersonTrainer _personTrainer;

		public event PropertyChangedEventHandler PropertyChanged;

		[Binding]
		public bool IsExist => _personTrainer != null;
		
		[Binding]
		public string Level
		{
			get
			{
				// With no trainer, the level interpolates as empty, leaving only the label and a
				// trailing space.
				return $"{Loc.Get("idLevel")} {_personTrainer?.level}";
			}
		}
		
		[Binding] 
		public IPersonInfo Person => _personTrainer;
		
		public IdleTrainerItemViewModel(PersonTrainer personTrainer)
		{
			_personTrainer = personTrainer;
		}
		
		public void OnPropertyChanged(string propertyName)
		{
			// Skips raising when nothing has subscribed.
			if (PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
