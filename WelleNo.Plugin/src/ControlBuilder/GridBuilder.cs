/*
 * Builds a WPF Grid for "Grid" and fills its row or column definitions from a semicolon-separated
 * list. Each item becomes a pixel size if it parses as a number, Auto for "Auto" or "auto", one
 * star for "*", or a weighted star when it holds a number followed by '*'. For example,
 * "Auto;2*;100" adds an Auto row, a 2-star row and a 100-pixel row.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace WelleNo.Plugin.ControlBuilder
{
    class GridBuilder : IControlBuilder
    {
        public string CanCreateControlType => "Grid";

        public object CreateControl()
        {
            return new Grid();
        }

        public bool SetProperty(object c, string p, string v)
        {
            var grid = c as Grid;
            // Only a value containing ';' is handled. A single definition such as "Auto" returns
            // false, while "Auto;" adds one row and skips the empty item.
            if (v.Contains(";") == true)
            {
                var items = v.Split(';');
                // Matches digits with an optional fraction, followed by '*'. Match searches
                // anywhere in the item, so "x1.5*" gives 1.5 star, and items with no match are
                // skipped silently.
                Regex reg = new Regex("[0-9]{1,}([.][0-9]{1,}){0,1}[*]");
                if (p=="Rows"|| p== "RowDefinitions")
                {
                    foreach (var item in items)
                    {
                        // Definitions are appended and never cleared, so setting Rows twice
                        // accumulates rows. Number parsing follows the current culture.
                        if (double.TryParse(item, out var h))
                        {
                            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(h, GridUnitType.Pixel) });
                        }
                        else if (item == "Auto" || item == "auto")
                        {
                            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto  });
                        }
                        else if (item == "*")
                        {
                            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                        }
                        else
                        {
                            var m = reg.Match(item);
                            if (m.Success)
                            {
                                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength( double.Parse(m.Value.Replace("*", "")), GridUnitType.Star ) });
                            }
                        }
                    }
                    // Returns true once the name matched, even if no item produced a row.
                    return true;
                }
                else if(p=="Columns"|| p== "ColumnDefinitions")
                {
                    foreach (var item in items)
                    {
                        if (double.TryParse(item, out var w))
                        {
                            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width =  new GridLength( w,GridUnitType.Pixel ) });
                        }
                        else if (item == "Auto" || item == "auto")
                        {
                            grid.ColumnDefinitions.Add(new ColumnDefinition() {Width =  new GridLength(1,GridUnitType.Auto ) });
                        }
                        else if (item == "*")
                        {
                            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        }
                        else
                        {
                            var m = reg.Match(item);
                            if (m.Success)
                            {
                                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(double.Parse(m.Value.Replace("*", "")), GridUnitType.Star)  });
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
