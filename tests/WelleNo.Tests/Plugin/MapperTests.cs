/*
 * Checks that the resolved IMapper makes deep copies. Nested objects, list items and arrays come
 * back as new instances with equal values. Mapping to another type matches members by name
 * regardless of case. A reference back to the root becomes a reference to the root's copy, and
 * private fields are carried over. The nested classes are only inputs for these checks.
 */
using System.Collections.Generic;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Plugin
{
    [Collection("WelleNo.Plugin")]
    public class MapperTests
    {
        public class Point { public double X { get; set; } public double Y { get; set; } }
        public class Sample
        {
            public string Code { get; set; }
            public Point Location { get; set; }
            public List<Point> Track { get; set; }
            public int[] Depths { get; set; }
        }
        public class SampleView
        {
            public string CODE { get; set; }
            public Point Location { get; set; }
        }
        public class Node
        {
            public Node Parent { get; set; }
            public List<Node> Children { get; set; } = new List<Node>();
        }
        public class Box
        {
            /// <summary>
            /// The field is set only through the constructor and read only through the getter, so a
            /// copy can hold 5 only if the field itself was copied.
            /// </summary>
            private int hidden;
            public Box() { }
            public Box(int hidden) { this.hidden = hidden; }
            public int Hidden => hidden;
        }

        [Fact]
        public void CopiesDeeplyAndMatchesNamesIgnoringCase()
        {
            PluginTestHost.CreateBuilder(out var plugins);
            var mapper = new PluginProvider(plugins).Get<IMapper>();
            var source = new Sample
            {
                Code = "S-01",
                Location = new Point { X = 1, Y = 2 },
                Track = new List<Point> { new Point { X = 3, Y = 4 } },
                Depths = new[] { 10, 20 }
            };

            var copy = mapper.Map<Sample>(source);
            Assert.Equal("S-01", copy.Code);
            Assert.NotSame(source.Location, copy.Location);
            Assert.Equal(2, copy.Location.Y);
            Assert.NotSame(source.Track[0], copy.Track[0]);
            Assert.Equal(4, copy.Track[0].Y);
            Assert.NotSame(source.Depths, copy.Depths);
            Assert.Equal(new[] { 10, 20 }, copy.Depths);

            // The overload taking a Type fills CODE from Code and copies Location, while Track and
            // Depths, which SampleView lacks, are passed over.
            var view = (SampleView)mapper.Map(source, typeof(SampleView));
            Assert.Equal("S-01", view.CODE);
            Assert.Equal(1, view.Location.X);
        }

        [Fact]
        public void CopiesABackReferenceAsTheCopyAndAnEmptyDictionaryValueAsEmpty()
        {
            PluginTestHost.CreateBuilder(out var plugins);
            var mapper = new PluginProvider(plugins).Get<IMapper>();
            var root = new Node();
            root.Children.Add(new Node { Parent = root });

            var copy = mapper.Map<Node>(root);
            Assert.NotSame(root, copy);
            // The cycle from root through Children[0].Parent back to root is closed on the copy,
            // so mapping neither loops forever nor leaves a reference into the source graph.
            Assert.Same(copy, copy.Children[0].Parent);

            // The boxes are still copied member by member, private field included (a JSON round
            // trip would lose it).
            var boxes = mapper.Map<Dictionary<string, Box>>(new Dictionary<string, Box> { { "full", new Box(5) }, { "empty", null } });
            Assert.Equal(5, boxes["full"].Hidden);
            // A null value stays null rather than becoming a new empty Box.
            Assert.Null(boxes["empty"]);
        }
    }
}
