/*
 * Exception that carries only a text message, passed to the base Exception.
 */
using System;

namespace GalraLio.MyGym.Logic.Persons
{
	public class PersonInstantiateException : Exception 
	{
		public PersonInstantiateException( string msg) : base( msg)
		{			
		}				
	}
}
