namespace BaseModel.Document
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// A project: its information, its weather and operational strategy inputs and its result.
    /// </summary>
    public class ProjectDocument : TreeNodeBase, IDisposable
    {
        public const string NameItem = "Name";

        public const string AuthorItem = "Author";

        private WeatherDocument _weather;
        private OperationalStrategyDocument _operationalStrategy;
        private ResultDocument _result;

        public ProjectDocument()
        {
            ProjectId = Guid.NewGuid().ToString();
            Info = new ObservableCollection<InfoItem>
            {
                new InfoItem(NameItem, "New project"),
                new InfoItem(AuthorItem, string.Empty)
            };
        }

        /// <summary>
        /// Named texts about the project; "Name" and "Author" are always there.
        /// </summary>
        public ObservableCollection<InfoItem> Info { get; private set; }

        public string Name
        {
            get { return Info.First(x => x.Name == NameItem).Value; }
        }

        public override string NodeText
        {
            get { return Name; }
        }

        public OperationalStrategyDocument OperationalStrategy
        {
            get { return _operationalStrategy; }
            set { _operationalStrategy = Attach(value); }
        }

        public string OperationalStrategyFileName { get; set; }

        /// <summary>
        /// The project file (.zip); null until the project is first saved.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Id of the open project, new for each opening.
        /// </summary>
        public string ProjectId { get; private set; }

        public ResultDocument Result
        {
            get { return _result; }
            set { _result = Attach(value); }
        }

        public WeatherDocument Weather
        {
            get { return _weather; }
            set { _weather = Attach(value); }
        }

        public string WeatherFileName { get; set; }

        public void Dispose()
        {
            GetChildItems().OfType<IDisposable>().ToList().ForEach(x => x.Dispose());
        }

        public override ICollection<ITreeNode> GetChildItems()
        {
            return new ITreeNode[] { Weather, OperationalStrategy, Result }.Where(x => x != null).ToList();
        }

        public override string GetItemKey()
        {
            return ProjectId;
        }

        private T Attach<T>(T child) where T : TreeNodeBase
        {
            if (child != null)
            {
                child.Parent = this;
            }
            return child;
        }
    }

    /// <summary>
    /// A named text of a project's information.
    /// </summary>
    public class InfoItem
    {
        public InfoItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; set; }
    }
}
