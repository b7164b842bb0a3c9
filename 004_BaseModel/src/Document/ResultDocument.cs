namespace BaseModel.Document
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The result of a run: the output tables that the engine left.
    /// </summary>
    public class ResultDocument : TreeNodeBase, IDisposable
    {
        private readonly List<ResultChildDocument> children = new List<ResultChildDocument>();

        /// <summary>
        /// The output whose IsMainOutputs is set; null when there is none.
        /// </summary>
        public OutputDocument MainOutputs
        {
            get { return children.OfType<OutputDocument>().FirstOrDefault(x => x.IsMainOutputs); }
        }

        public override string NodeText
        {
            get { return "Result"; }
        }

        public void AddDocuments(List<ResultChildDocument> documents)
        {
            documents.ForEach(x => x.Parent = this);
            children.AddRange(documents);
        }

        public void Dispose()
        {
            children.ForEach(x => x.Dispose());
            children.Clear();
        }

        public override ICollection<ITreeNode> GetChildItems()
        {
            return children.Cast<ITreeNode>().ToList();
        }
    }

    /// <summary>
    /// A document of a result.
    /// </summary>
    public abstract class ResultChildDocument : TableDocument
    {
        public override string GetItemKey()
        {
            return string.Format("{0}/{1}", base.GetItemKey(), NodeText);
        }
    }

    /// <summary>
    /// An output table of the engine, such as "main.out".
    /// </summary>
    public class OutputDocument : ResultChildDocument, ICloneable
    {
        public OutputDocument(int mode)
        {
            Mode = mode;
        }

        public bool IsMainOutputs { get; set; }

        public int Mode { get; private set; }

        /// <summary>
        /// The output's file name, such as "main.out".
        /// </summary>
        public string FileName { get; set; }

        public override string NodeText
        {
            get { return FileName; }
        }

        /// <summary>
        /// A copy with its own table, so converting it leaves this one as it is.
        /// </summary>
        public object Clone()
        {
            return new OutputDocument(Mode)
            {
                FileName = FileName,
                IsMainOutputs = IsMainOutputs,
                FullPath = FullPath,
                Header = new List<string>(Header),
                Units = new List<string>(Units),
                Data = Handler.TableHelper.CopyTable(Data)
            };
        }
    }
}
