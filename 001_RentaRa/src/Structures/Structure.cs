/*
 * Holds one node of a tree of structures: a WPF control that owns variables and child structures,
 * shows the variables in its Children item list, and finds nodes by a dotted path. Replacing the
 * Variables or Structures collection rewires the collection-changed handlers. Those handlers set
 * each new item's ParentStructure. They also place each variable either inside the GroupBox of its
 * VariablesGroup or directly in Children. IsActive, Update and UpdateVisibility recurse through
 * the tree. Clone and the serialization constructor copy a node through SerializationInfo, cloning
 * every variable, child structure and group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RentaRa.Variables;
using RentaRa.IO;

namespace RentaRa.Structures
{
	[Serializable]
	public partial class Structure : UserControl, IStructure, INotifyPropertyChanged
	{
		#region Public Dependency Properties

		public static readonly DependencyProperty LabelProperty =
			DependencyProperty.Register("Label", typeof(string), typeof(Structure), new PropertyMetadata(String.Empty));

		/// <summary>
		/// The change callback moves the CollectionChanged subscription from the old collection to
		/// the new one, so only the current collection drives Children.
		/// </summary>
		public static readonly DependencyProperty VariablesProperty =
			DependencyProperty.Register("Variables", typeof(ObservableCollection<IVariable>),
			typeof(Structure), new FrameworkPropertyMetadata(null, OnVariablesPropertyChanged));

		public static readonly DependencyProperty StructuresProperty =
			DependencyProperty.Register("Structures", typeof(ObservableCollection<IStructure>),
			typeof(Structure), new FrameworkPropertyMetadata(null, OnStructuresPropertyChanged));

		#endregion

		#region Public Properties

		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;

				OnPropertyChanged("Description");
			}
		}

		public List<VariablesGroup> Groups { get; set; }

		/// <summary>
		/// A fresh snapshot list of the GroupBoxes currently in Children; adding to it does not
		/// change the control.
		/// </summary>
		public List<GroupBox> GroupsControl
		{
			get
			{
				return Children.Items.OfType<GroupBox>().ToList();
			}
		}

		public string Id
		{
			get { return _id; }
			set
			{
				_id = value;

				OnPropertyChanged("Id");
			}
		}

		public HorizontalAlignment ImageHorizontalAlignment
		{
			get { return _imageHorizontalAlignment; }
			set
			{
				_imageHorizontalAlignment = value;

				OnPropertyChanged("ImageHorizontalAlignment");
			}
		}

		public double ImageOpacity
		{
			get { return _imageOpacity; }
			set
			{
				_imageOpacity = value;

				OnPropertyChanged("ImageOpacity");
			}
		}

		public string ImageSource
		{
			get { return _imageSource; }
			set
			{
				_imageSource = value;

				OnPropertyChanged("ImageSource");
			}
		}

		public double ImageWidth
		{
			get { return _imageWidth; }
			set
			{
				_imageWidth = value;

				OnPropertyChanged("ImageWidth");
			}
		}

		/// <summary>
		/// Pushes the flag down to every variable and child structure, wrapping any failure in an
		/// ActivationException. Visibility is recomputed only when activating, and after the
		/// children already carry the new flag.
		/// </summary>
		public bool IsActive
		{
			get { return _isActive; }
			set
			{
				_isActive = value;
				
				try
				{
					Variables.ToList().ForEach(x => x.IsActive = value);
					Structures.ToList().ForEach(x => x.IsActive = value);
				}
				catch(Exception e)
				{
					throw new ActivationException("Error activating structure" + Id, e);
				}
				
				if(_isActive)
				{
					UpdateVisibility();
				}
			}
		}

		/// <summary>
		/// True when every variable and child structure is valid.
		/// </summary>
		public bool IsValid
		{
			// Empty collections count as valid, so a structure with no variables and no children
			// reports true.
			get { return Variables.ToList().TrueForAll(x => x.IsValid)
					  && Structures.ToList().TrueForAll(x => x.IsValid); }
		}

		public bool IsVisibleByDefault
		{
			get { return _isVisibleByDefault; }
			set
			{
				_isVisibleByDefault = value;

				OnPropertyChanged("IsVisibleByDefault");
			}
		}

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set
			{
				SetValue(LabelProperty, value);

				OnPropertyChanged("Label");
			}
		}

		public IStructure ParentStructure { get; set; }

		public ObservableCollection<IStructure> Structures
		{
			get { return (ObservableCollection<IStructure>)GetValue(StructuresProperty); }
			set
			{
				SetValue(StructuresProperty, value);

				OnPropertyChanged("Structures");
			}
		}

		public ObservableCollection<IVariable> Variables
		{
			get { return (ObservableCollection<IVariable>)GetValue(VariablesProperty); }
			set
			{
				SetValue(VariablesProperty, value);

				OnPropertyChanged("Variables");
			}
		}

		#endregion

		#region Event Handlers

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Indexers

		/// <summary>
		/// Splits on '.' and drops empty segments, so "a..b" and ".a.b." both resolve like "a.b".
		/// </summary>
		public INodeStructure this[string path]
		{
			get
			{
				return this[path.Split(new char[] { '.' },
					StringSplitOptions.RemoveEmptyEntries).ToList()];
			}
		}

		/// <summary>
		/// Resolves the first segment here and hands the rest to the matching child structure. For
		/// ["a","b"], it finds child structure "a" and calls its indexer with ["b"]. With one
		/// segment, variables are searched before structures, so a variable shadows a structure
		/// with the same Id. A missing segment yields null, and an empty list makes First throw.
		/// </summary>
		public INodeStructure this[List<string> path]
		{
			get
			{
				INodeStructure variable = null;
				IStructure structure;

				if(path == null) { throw new ArgumentNullException(); }

				string id = path.First();

				if(path.Count == 1)
				{
					variable = Variables.FirstOrDefault(v => v.Id == id);

					if(variable == null)
					{
						variable = Structures.FirstOrDefault(s => s.Id == id);
					}
				}
				else if(path.Count > 1)
				{
					structure = Structures.FirstOrDefault(s => s.Id == id);

					if(structure != null)
					{
						return structure[path.GetRange(1, path.Count - 1)];
					}
				}

				return variable;
			}
		}

		#endregion

		#region Private Fields

		private string _description = String.Empty;
		private string _id = String.Empty;
		private HorizontalAlignment _imageHorizontalAlignment = HorizontalAlignment.Right;
		private double _imageOpacity = 1.00;
		private bool _isVisibleByDefault = true;

		private string _imageSource;
		private double _imageWidth;
		/// <summary>
		/// False until set, so a new or cloned structure starts inactive.
		/// </summary>
		private bool _isActive;

		#endregion

		#region Constructors

		/// <summary>
		/// InitializeComponent must run before the collections are assigned, because assigning them
		/// wires handlers that write to Children.
		/// </summary>
		public Structure()
		{
			InitializeComponent();

			DataContext = this;

			Structures = new ObservableCollection<IStructure>();
			Variables = new ObservableCollection<IVariable>();
			Groups = new List<VariablesGroup>();
		}

		/// <summary>
		/// Groups are restored before variables because adding a variable looks up its group at
		/// that moment. Every item is cloned, and adding it to this node's collections sets its
		/// ParentStructure to this node.
		/// </summary>
		public Structure(SerializationInfo info, StreamingContext context)
			: this()
		{
			_id = info.GetString("id");
			_description = info.GetString("description");
			Label = info.GetString("label");
			_isVisibleByDefault = info.GetBoolean("visible");

			// An empty string stands for a null image source, mirroring GetObjectData.
			if(info.GetString("imagesource") == String.Empty)
				_imageSource = null;
			else
				_imageSource = info.GetString("imagesource");

			_imageOpacity = info.GetDouble("imageopacity");
			_imageWidth = info.GetDouble("imagewidth");
			_imageHorizontalAlignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment),
								info.GetString("imagehorizontalalignment"));

			List<VariablesGroup> groups = (List<VariablesGroup>)info.GetValue("groups", typeof(List<VariablesGroup>));

			if(groups.Count > 0)
			{
				Groups.AddRange(from g in groups select (VariablesGroup)g.Clone());
			}
			
			List<IVariable> variables = (List<IVariable>)info.GetValue("variables", typeof(List<IVariable>));

			variables.ForEach(v => Variables.Add((IVariable)v.Clone()));

			List<IStructure> structures = (List<IStructure>)info.GetValue("structures", typeof(List<IStructure>));

			structures.ForEach(s => Structures.Add((IStructure)s.Clone()));
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Makes a deep copy by writing this node into a SerializationInfo and reading it back
		/// through the serialization constructor. The copy has no ParentStructure and is not
		/// active.
		/// </summary>
		public object Clone()
		{
			SerializationInfo info = new SerializationInfo(typeof(Structure), new UsFormatterConverter());
			StreamingContext context = new StreamingContext(StreamingContextStates.Clone);

			GetObjectData(info, context);

			return new Structure(info, context);
		}

		/// <summary>
		/// Collects this node's invalid variables first, then those of each child structure
		/// depth-first.
		/// </summary>
		public List<IVariable> GetInvalidVariables()
		{
			List<IVariable> invalid = Variables.Where(x => x.IsValid == false).ToList();

			foreach(IStructure s in Structures)
			{
				invalid.AddRange(s.GetInvalidVariables());
			}

			return invalid;
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("description", Description.ToString());
			info.AddValue("id", Id.ToString());
			info.AddValue("label", Label.ToString());
			info.AddValue("variables", Variables.ToList());
			info.AddValue("structures", Structures.ToList());
			info.AddValue("visible", IsVisibleByDefault);

			// Null is written as an empty string because the constructor reads the value back with
			// GetString.
			if(ImageSource == null)
				info.AddValue("imagesource", String.Empty);
			else
				info.AddValue("imagesource", ImageSource);
			
			info.AddValue("imageopacity", ImageOpacity);
			info.AddValue("imagewidth", ImageWidth);
			info.AddValue("imagehorizontalalignment", Enum.GetName(typeof(HorizontalAlignment), ImageHorizontalAlignment));

			// An empty list is written when Groups is null, so the constructor always finds a
			// list.
			if(Groups == null)
				info.AddValue("groups", new List<VariablesGroup>());
			else
				info.AddValue("groups", Groups.ToList());
		}

		/// <summary>
		/// Walks up the parent chain. This class itself returns null at the top, so a non-null
		/// result can only come from an ancestor's own GetRoot.
		/// </summary>
		public RootStructure GetRoot()
		{
			if(ParentStructure == null) { return null; }

			return ParentStructure.GetRoot();
		}

		/// <summary>
		/// Applies one named property from text using UsFormatterConverter. Names are matched
		/// case-insensitively. Names outside the listed cases return false and change nothing.
		/// </summary>
		public bool SetObjectData(string property, string value)
		{
			IFormatterConverter converter = new UsFormatterConverter();

			switch(property.ToLower())
			{
				case "id":
					{
						Id = converter.ToString(value);

						break;
					}
				case "description":
					{
						Description = converter.ToString(value);

						break;
					}
				case "label":
					{
						Label = converter.ToString(value);

						break;
					}
				case "visible":
					{
						IsVisibleByDefault = converter.ToBoolean(value);

						break;
					}
				case "imagesource":
					{
						// An empty value clears the image source rather than storing an empty
						// path.
						if(value.Length == 0)
						{
							ImageSource = null;
							break;
						}
						else
						{
							ImageSource = converter.ToString(value);
							break;
						}
					}
				case "imageopacity":
					{
						ImageOpacity = converter.ToDouble(value);

						break;
					}
				case "imagewidth":
					{
						ImageWidth = converter.ToDouble(value);

						break;
					}
				default:
					{
						return false;
					}
			}

			return true;
		}

		/// <summary>
		/// Builds the dotted path from the nearest structure under the root. For root &gt; "a" &gt;
		/// "b", it returns "a.b", which the string indexer can resolve from the root's children.
		/// </summary>
		public override string ToString()
		{
			if(ParentStructure == null)
			{
				return Id;
			}

			if(ParentStructure is RootStructure)
			{
				return String.Format("{0}", Id);
			}

			return String.Format("{0}.{1}", ParentStructure.ToString(), Id);
		}
		
		/// <summary>
		/// Updates active variables, then active child structures, then visibility. The call comes
		/// first in each "||", so every item is updated even after one has already reported a
		/// change.
		/// </summary>
		public bool Update()
		{
			bool hasUpdated = false;

			foreach(IVariable v in Variables.Where(x => x.IsActive))
			{
				try
				{
					hasUpdated = v.Update() || hasUpdated;
				}
				catch(Exception e)
				{
					throw new UpdatingException("Error updating variable " + v.ToString(), e);
				}
			}

			foreach(IStructure s in Structures.Where(x => x.IsActive))
			{
				try
				{
					hasUpdated = s.Update() || hasUpdated;
				}
				catch(Exception e)
				{
					throw new UpdatingException("Error updating structure " + s.ToString(), e);
				}
			}

			hasUpdated = UpdateVisibility() || hasUpdated;

			return hasUpdated;
		}

		#endregion
		
		#region Private Methods

		/// <summary>
		/// The cast assumes the callback fires only on Structure instances.
		/// </summary>
		private static void OnStructuresPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Structure me = d as Structure;

			ObservableCollection<IStructure> oldStructures = e.OldValue as ObservableCollection<IStructure>;

			if(oldStructures != null)
			{
				oldStructures.CollectionChanged -= me.OnStructureCollectionChanged;
			}

			ObservableCollection<IStructure> newStructures = e.NewValue as ObservableCollection<IStructure>;

			if(newStructures != null)
			{
				newStructures.CollectionChanged += me.OnStructureCollectionChanged;
			}
		}

		private static void OnVariablesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Structure me = d as Structure;

			ObservableCollection<IVariable> oldVariables = e.OldValue as ObservableCollection<IVariable>;

			if(oldVariables != null)
			{
				oldVariables.CollectionChanged -= me.OnVariableCollectionChanged;
			}

			ObservableCollection<IVariable> newVariables = e.NewValue as ObservableCollection<IVariable>;

			if(newVariables != null)
			{
				newVariables.CollectionChanged += me.OnVariableCollectionChanged;
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Only Add actions are handled, so removed structures keep their ParentStructure.
		/// </summary>
		private void OnStructureCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if(e.Action == NotifyCollectionChangedAction.Add)
			{
				if(e.NewItems != null)
				{
					foreach(IStructure s in e.NewItems)
					{
						s.ParentStructure = this;
					}
				}
			}
		}

		private void OnVariableCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// On Reset, Children is refilled directly from Variables without grouping or margin
			// changes.
			if(e.Action == NotifyCollectionChangedAction.Reset)
			{
				Children.Items.Clear();
				Variables.ToList().ForEach(v => Children.Items.Add(v));
			}
			
			// For each new variable, it joins the GroupBox whose Tag has the same group Id,
			// creating that box on first use. A variable whose Group matches no VariablesGroup
			// goes straight into Children.
			if(e.NewItems != null)
			{
				foreach(IVariable variable in e.NewItems)
				{
					variable.ParentStructure = this;

					VariablesGroup group = Groups.FirstOrDefault(x => x.Id == variable.Group);

					if(group != null)
					{
						// Assumes every GroupBox in Children carries a VariablesGroup in its Tag.
						GroupBox control = (from container in Children.Items.OfType<GroupBox>() where
							   ((VariablesGroup)container.Tag).Id == @group.Id select container).FirstOrDefault();

						if(control == null)
						{
							control = group.ToGroupBox();

							Children.Items.Add(control);
						}
						
						(control.Content as StackPanel).Children.Add(variable as UIElement);
					}
					else
					{
						Control v = (Control)variable;
						// Ungrouped variables get 30 extra units of left and right margin.
						v.Margin = new Thickness(v.Margin.Left + 30, v.Margin.Top, v.Margin.Right + 30, v.Margin.Bottom);

						Children.Items.Add(variable);
					}
				}
			}

			// A removed variable is taken out of Children and out of every group panel, since it
			// may be in either.
			if(e.OldItems != null)
			{
				foreach(IVariable item in e.OldItems)
				{
					Children.Items.Remove(item);
					// A grouped variable sits in its GroupBox's StackPanel instead.
					foreach(GroupBox g in Children.Items.OfType<GroupBox>().Where(x => x.Content is StackPanel))
					{
						((StackPanel)g.Content).Children.Remove(item as UIElement);
					}
				}
			}
		}

		/// <summary>
		/// Refreshes active variables that have a VisibilitySource, then collapses any GroupBox
		/// whose variables are all hidden. An empty group panel also collapses, because TrueForAll
		/// is true on an empty list. The return value reflects only the variables' reports, not
		/// GroupBox changes.
		/// </summary>
		private bool UpdateVisibility()
		{
			bool hasUpdated = false;

			try
			{
				foreach(IVariable v in Variables.Where(x => x.VisibilitySource != null && x.IsActive))
				{
					hasUpdated = v.UpdateVisibility() || hasUpdated;
				}
			}
			catch(Exception e)
			{
				throw new UpdatingException("Error updating visibility in structure " +
					Id, e);
			}

			foreach(GroupBox g in Children.Items.OfType<GroupBox>().Where(x => x.Content is StackPanel))
			{
				StackPanel s = (StackPanel)g.Content;

				if(s.Children.OfType<IVariable>().ToList().TrueForAll(x => x.GetIsVisible() == false))
				{
					g.Visibility = Visibility.Collapsed;
				}
				else
				{
					g.Visibility = Visibility.Visible;
				}
			}

			return hasUpdated;
		}

		#endregion
	}
}
