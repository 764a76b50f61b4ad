// Stand-in for the DevExpress WPF diagram (DevExpress.Xpf.Diagram and DevExpress.Diagram.Core): a plain control
// that holds shapes and connectors, zooms by a factor and saves/loads its items as XML; nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml.Linq;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Layout;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/diagram", "DevExpress.Xpf.Diagram")]

namespace DevExpress.Diagram.Core
{
    public interface IDiagramItem
    {
    }

    public interface IDiagramConnector : IDiagramItem
    {
        IDiagramItem BeginItem { get; }

        IDiagramItem EndItem { get; }
    }

    public enum CanvasSizeMode
    {
        None,
        Fill
    }

    public class DiagramTool
    {
        internal DiagramTool(string name)
        {
            ToolName = name;
        }

        public string ToolName { get; }
    }

    public class ItemTool : DiagramTool
    {
        internal ItemTool(string name) : base(name)
        {
        }
    }

    public class DiagramStencil
    {
        internal DiagramStencil(params string[] tools)
        {
            Tools = tools.Select(t => new ItemTool(t)).ToList();
        }

        public IEnumerable<ItemTool> Tools { get; }
    }

    public static class BasicShapes
    {
        /// <summary>
        /// This stub's stencil holds only these three tools; the DevExpress basic shapes stencil
        /// holds many more shapes.
        /// </summary>
        public static DiagramStencil Stencil { get; } = new DiagramStencil("Rectangle", "Ellipse", "Diamond");
    }
}

namespace DevExpress.Diagram.Core.Layout
{
    public struct TreeLayoutSettings
    {
    }

    public enum SplitToConnectedComponentsMode
    {
        AllComponents
    }
}

namespace DevExpress.Diagram.Core.Native
{
    using DevExpress.Xpf.Diagram;

    public static class DiagramControlExtensions
    {
        public static IEnumerable<IDiagramConnector> Connectors(this DiagramControl diagram) => diagram.Items.OfType<IDiagramConnector>().ToList();
    }
}

namespace DevExpress.Xpf.Diagram
{
    public class DiagramItem : ContentControl, IDiagramItem
    {
    }

    public class DiagramShape : DiagramItem
    {
        public string Shape { get; set; }

        public Point Position { get; set; }
    }

    public class DiagramConnector : DiagramItem, IDiagramConnector
    {
        public DiagramItem BeginItem { get; set; }

        public DiagramItem EndItem { get; set; }

        IDiagramItem IDiagramConnector.BeginItem => BeginItem;

        IDiagramItem IDiagramConnector.EndItem => EndItem;
    }

    public class RulerScalePresenter : FrameworkElement
    {
        public Point LabelOffset { get; set; }
    }

    public class DiagramAddingNewItemEventArgs : EventArgs
    {
        public DiagramAddingNewItemEventArgs(DiagramItem item)
        {
            Item = item;
        }

        public DiagramItem Item { get; }
    }

    public class DiagramItemsDeletingEventArgs : EventArgs
    {
        public DiagramItemsDeletingEventArgs(IEnumerable<DiagramItem> items)
        {
            Items = items;
        }

        public IEnumerable<DiagramItem> Items { get; }
    }

    public class DiagramSelectionChangedEventArgs : EventArgs
    {
    }

    public class DiagramDocumentLoadedEventArgs : EventArgs
    {
    }

    public class DiagramControl : Control
    {
        public ObservableCollection<DiagramItem> Items { get; } = new ObservableCollection<DiagramItem>();

        public IEnumerable<DiagramItem> SelectedItems { get; set; } = new List<DiagramItem>();

        public bool IsReadOnly { get; set; }

        public CanvasSizeMode CanvasSizeMode { get; set; }

        public double ZoomFactor { get; set; } = 1;

        public DiagramTool PointerTool { get; } = new DiagramTool("Pointer");

        public DiagramTool PanTool { get; } = new DiagramTool("Pan");

        public DiagramTool ConnectorTool { get; } = new DiagramTool("Connector");

        public DiagramTool ActiveTool { get; set; }

        /// <summary>The file the items were last loaded from or saved to.</summary>
        public object DocumentSource { get; set; }

        /// <summary>
        /// None of these four events is raised by user actions in this stub, and only
        /// DocumentLoaded is raised at all, by LoadDocument; the DevExpress control raises all four
        /// as items are added, deleted or selected.
        /// </summary>
        public event EventHandler<DiagramAddingNewItemEventArgs> AddingNewItem;

        public event EventHandler<DiagramItemsDeletingEventArgs> ItemsDeleting;

        public event EventHandler<DiagramSelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<DiagramDocumentLoadedEventArgs> DocumentLoaded;

        /// <summary>
        /// The body is empty in this stub, so items keep their positions; the DevExpress control
        /// arranges the items as a tree.
        /// </summary>
        public void ApplyTreeLayout(TreeLayoutSettings settings, SplitToConnectedComponentsMode mode)
        {
        }

        public void ZoomIn() => ZoomFactor *= 1.25;

        public void ZoomOut() => ZoomFactor /= 1.25;

        /// <summary>Writes the shapes (shape, position, size, text) and the connectors between them.</summary>
        public void SaveDocument(string fileName)
        {
            // This stub writes its own small XML of shape kind, position, size, text and connector
            // ends; a connector whose end is not a shape is written as -1 and loads with a null
            // end. The DevExpress control saves every item with its properties in its own diagram
            // format.
            var shapes = Items.OfType<DiagramShape>().ToList();
            new XElement("Diagram",
                shapes.Select((s, i) => new XElement("Shape", new XAttribute("Id", i), new XAttribute("Shape", s.Shape ?? ""),
                    new XAttribute("X", s.Position.X), new XAttribute("Y", s.Position.Y), new XAttribute("Width", s.Width), new XAttribute("Height", s.Height),
                    new XAttribute("Content", s.Content?.ToString() ?? ""))),
                Items.OfType<DiagramConnector>().Select(c => new XElement("Connector",
                    new XAttribute("Begin", shapes.IndexOf(c.BeginItem as DiagramShape)), new XAttribute("End", shapes.IndexOf(c.EndItem as DiagramShape)))))
                .Save(fileName);
            DocumentSource = fileName;
        }

        public void SaveFile() => SaveDocument((string)DocumentSource);

        public void LoadDocument(string fileName)
        {
            var root = XElement.Load(fileName);
            var shapes = root.Elements("Shape").Select(e => new DiagramShape
            {
                Shape = (string)e.Attribute("Shape"),
                Position = new Point((double)e.Attribute("X"), (double)e.Attribute("Y")),
                Width = (double)e.Attribute("Width"),
                Height = (double)e.Attribute("Height"),
                Content = (string)e.Attribute("Content")
            }).ToList();
            Items.Clear();
            shapes.ForEach(Items.Add);
            foreach (var e in root.Elements("Connector"))
            {
                Items.Add(new DiagramConnector
                {
                    BeginItem = shapes.ElementAtOrDefault((int)e.Attribute("Begin")),
                    EndItem = shapes.ElementAtOrDefault((int)e.Attribute("End"))
                });
            }
            DocumentSource = fileName;
            DocumentLoaded?.Invoke(this, new DiagramDocumentLoadedEventArgs());
        }
    }
}
