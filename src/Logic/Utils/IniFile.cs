using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ReadyNasMonitor.Logic.Enumerations;

#pragma warning disable 1591

namespace ReadyNasMonitor.Logic.Utils
{
	/// <summary>
	/// Simple read and writes values to an INI file.
	/// </summary>
	/// <remarks>
	/// All data are read in memory and stored in a list.
	/// Act on that list without altering the file until save methode is invoked.
	/// call purge methode before save methode in order to :
	/// - Remove entries and sections flagged as deleted.
	/// - Take account of comments in the .ini file
	/// </remarks>
	public class IniFile
	{
		private readonly string iniFilePath;

		private readonly List<IniEntry> entries = new List<IniEntry>();

		public bool ReadOk { get; private set; }
		public int ErrorCount { get; private set; }
		private char commentStyle = '*'; // silly default assigned, the very first comment line characters will be the .ini comments

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="iniPath">full path to the .ini file, if the file doesn't exists, the object will create it from scratch.
		/// if this file isn't empty but isn't a valid .ini file, the object will be left in a unpredictable state.
		/// </param>
		public IniFile( string iniPath )
		{
			iniFilePath = iniPath; // remember for the save method

			// load the file if it exists
			if ( !File.Exists( iniPath ) )
				return;

			// work variables
			string currentSection = string.Empty;

			try
			{
				var lines = File.ReadAllLines( iniPath );

				foreach ( string line in lines.Where( x => !string.IsNullOrWhiteSpace( x ) ) )
				{
					string trimmedLine = line.Trim();
					var entry = new IniEntry { Section = currentSection, IsComment = trimmedLine.StartsWith( ";" ) || trimmedLine.StartsWith( "#" ) };

					if ( entry.IsComment )
					{
						if ( commentStyle == '*' ) commentStyle = trimmedLine[0];
						entry.Value = trimmedLine.Substring( 1 ).Trim();
						this.entries.Add( entry );
					}
					else if ( trimmedLine.StartsWith( "[" ) && trimmedLine.EndsWith( "]" ) )
					{
						currentSection = trimmedLine.Substring( 1, trimmedLine.Length - 2 ).Trim();
						continue;
					}
					else
					{
						string[] keyValue = trimmedLine.Split( new char[] { '=' }, 2 );
						if ( keyValue.Length != 2 )
						{
							ErrorCount++;
							continue;
						}
						entry.Key = keyValue[0].Trim();
						entry.Value = keyValue[1].Trim();
						this.entries.Add( entry );
					}
				}

				this.ReadOk = true;
			}
			catch ( Exception e )
			{
				Logger.Append( "IniFile " + this.iniFilePath, e, LogLevel.Error );
				this.entries.Clear();
			}
		}

		private IniEntry getEntry( string section, string key )
		{
			return this.entries.Where( x => string.Compare( x.Section, section ) == 0 && string.Compare( x.Key, key ) == 0 && !x.IsComment && !x.IsDeleted ).FirstOrDefault();
		}

		/// <summary>
		/// Get the value associated to a specific key in a specific Section
		/// </summary>
		/// <param name="section">section in wich search for the key</param>
		/// <param name="key">key associated to the retrieved value</param>
		/// <returns>
		/// the retrieved value, or <see cref="System.String.Empty"/> in the specified section is absent or the key in the section is absent
		/// </returns>
		public string GetValue( string section, string key )
		{
			IniEntry iniEntry = getEntry( section, key );

			if ( iniEntry != null )
				return iniEntry.Value;

			return string.Empty;
		}

		/// <summary>
		/// Insert or Update the value of a specific key in a specific INI file section.
		/// </summary>
		/// <param name="section">The data section (will we automatically created if not exists).</param>
		/// <param name="key">the key we are looking for (will be automatically created if not exists). if iscomment is true, value us used as the comment value.</param>
		/// <param name="value">the value to store under the key.</param>
		/// <param name="isComment">true if the data is a comment</param>
		public void SetValue( string section, string key, string value, bool isComment = false )
		{
			IniEntry iniEntry = getEntry( section, key );

			if ( iniEntry == null )
			{
				iniEntry = new IniEntry();
				this.entries.Add( iniEntry );
			}

			iniEntry.Section = section;
			iniEntry.Key = isComment ? string.Empty : key;
			iniEntry.Value = value;
			iniEntry.IsComment = isComment;
		}

		/// <summary>
		///  retireves all the keys from a specific section
		/// </summary>
		/// <param name="section"></param>
		/// <returns></returns>
		public IEnumerable<string> GetSectionKeys( string section )
		{
			return this.entries.Where( x => string.Compare( section, x.Section ) == 0 && !x.IsDeleted && !x.IsComment ).OrderBy( x => x.Key ).Select( x => x.Key );
		}

		/// <summary>
		/// retireve all the INI sections avaibale in the INI file.
		/// </summary>
		/// <returns>a IEnumerable collection of strings</returns>
		public IEnumerable<string> GetSections()
		{
			return this.entries.Where( x => !x.IsDeleted && !x.IsComment ).OrderBy( x => x.Section ).Select( x => x.Section ).Distinct();
		}

		/// <summary>
		/// retireves all the comments of the INI file
		/// </summary>
		/// <returns>A IEnumerable collection of string</returns>
		public IEnumerable<string> GetComments()
		{
			return this.entries.Where( x => x.IsComment && !x.IsDeleted ).Select( x => x.Value );
		}

		/// <summary>
		/// retrieves all the comments attached to a specific section
		/// </summary>
		/// <param name="section">the section to look into</param>
		/// <returns>A IEnumerable collection of strings, or empty if section has no comments, or if section doesn't exists</returns>
		/// <remarks> the comments attached to a key will belong to the previously defined section !</remarks>
		public IEnumerable<string> GetComments( string section )
		{
			return this.entries.Where( x => x.IsComment && !x.IsDeleted && string.Compare( section, x.Section ) == 0 ).Select( x => x.Value );
		}

		/// <summary>
		/// delete a specific entry of a given section
		/// </summary>
		/// <param name="section">section name</param>
		/// <param name="key">key to delete</param>
		public void DeleteEntry( string section, string key )
		{
			IniEntry iniEntry = getEntry( section, key );

			if ( iniEntry == null )
				return;

			iniEntry.IsDeleted = true;
		}

		/// <summary>
		/// deletes a specific section, including all keys.
		/// </summary>
		/// <param name="section">the section to delete</param>
		public void DeleteSection( string section )
		{
			foreach ( var entry in this.entries.Where( x => !x.IsDeleted && string.Compare( x.Section, section ) == 0 ) )
				entry.IsDeleted = true;
		}

		/// <summary>
		/// take account of the deleted keys and sections before serialize the ini file.
		/// should be called after a SetValue or an DeleteSection !
		/// This also force an alpabetical order on sections and entries.
		/// </summary>
		public void Purge()
		{
			var notDeletedEntries = this.entries.Where( x => !x.IsDeleted ).ToList();

			this.entries.Clear();
			this.entries.AddRange( notDeletedEntries.OrderBy( x => x.Section ).ThenBy( x => x.Key ) );
		}

		/// <summary>
		/// serialize the off memory structure into a file
		/// </summary>
		/// <param name="iniPath">path to the ini file into wich save</param>
		/// <returns>true ok, false error</returns>
		public bool Save( string iniPath )
		{
			this.Purge();

			if ( commentStyle == '*' ) commentStyle = ';';

			var lines = new List<string>( this.entries.Count );

			if ( this.entries.Count > 0 )
			{
				string currentSection = string.Empty;

				foreach ( var entry in this.entries )
				{
					if ( string.Compare( currentSection, entry.Section ) != 0 )
					{
						lines.Add( '[' + entry.Section + ']' );
						currentSection = entry.Section;
					}

					lines.Add( entry.IsComment ? commentStyle + entry.Value : entry.Key + '=' + entry.Value );
				}
			}

			try
			{
				File.WriteAllLines( iniPath, lines );
				return true;
			}
			catch ( Exception e )
			{
				Logger.Append( "Save INI: " + iniPath, e, LogLevel.Error );
				return false;
			}
		}

		/// <summary>
		/// serialize the off memory structure into a file
		/// </summary>
		/// <returns>true ok, false error</returns>
		public bool Save()
		{
			return this.Save( this.iniFilePath );
		}

		/// <summary>
		/// Represents a INI entry. Name-value paire or commentary.
		/// No need to keep track of comments position, they will be always saved before a section statement
		/// </summary>
		private class IniEntry
		{
			public bool IsComment;
			public bool IsDeleted;
			public string Key;
			public string Section;
			public string Value;
		}
	}
}
