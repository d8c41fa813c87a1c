using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GarraRio.GTK.Helpers.Theme
{
  /// <summary>
  /// Sets, stores and substitutes variables based on Gtk Version.
  /// </summary>
  public class VariableSubstitutionEngine
  {
    /// <summary>
    /// Used to store the active version for this computer. Only call CacheGtkVersion() once to obtain this information,
    /// because it is a fairly expensive operation.
    /// </summary>
    protected static GtkVersion? ActiveVersion = null;

    /// <summary>
    /// Stores the current Gtk version in GtkVersion object as ActiveVersion, for easy lookups.
    /// Does nothing if ActiveVersion already has a value.
    /// </summary>
    protected virtual void CacheGtkVersion()
    {
      if (!ActiveVersion.HasValue)
      {
        ActiveVersion = GtkVersion.GetCurrentGtkVersion();
      }
    }

    /// <summary>
    /// Resolve a variable in the format "variable_name".
    /// </summary>
    /// <returns>The variable's string substition value.</returns>
    /// <param name="variable">Variable name.</param>
    protected virtual string? Resolve(string variable)
    {
      try
      {
        return this._variables[variable];
      }
      catch (KeyNotFoundException)
      {
        return null;
      }
    }

    /// <summary>
    /// Checks that a map has no more than one non-null LastValidVersion per version.
    /// maps must be ordered in ascending LastValidVersion. So, the null must be at the end.
    /// </summary>
    /// <param name="maps">Maps.</param>
    protected void ValidateGtkVersions(List<VariableMapping> maps)
    {
      if (maps.Count == 0)
      {
        return;
      }

      if (maps[maps.Count - 1].LastValidVersion.HasValue)
      {
        throw new ArgumentException("Incomplete version Range", "maps");
      }

      for (int i = 1; i < maps.Count; i++)
      {
        GtkVersion? lastCurrent = maps[i - 1].LastValidVersion;
        GtkVersion? currVersion = maps[i].LastValidVersion;

        if (!lastCurrent.HasValue)
        {
          throw new ArgumentException("Multiple values for some versions.", "maps");
        }

        // check if it's been null and we've been overwritten, or if the versions aren't in ascending order
        if (currVersion.HasValue && lastCurrent >= currVersion)
        {
          throw new ArgumentException("Multiple values for some versions.", "maps");
        }
      }
    }

    /// <summary>
    /// Define a variable to substitute in a string, based on a map of which strings are used per Gtk version.
    /// </summary>
    /// <param name="variable"></param>
    /// <param name="maps"></param>
    public void Define(string variable, List<VariableMapping> maps)
    {
      this.ValidateGtkVersions(maps);
      this.CacheGtkVersion();

      string? mapped_value = null;
      GtkVersion? lastVersion = null;
      foreach(VariableMapping version_value in maps)
      {
        var current_version = version_value.LastValidVersion; //keep the value sent in the argument intact
        try
        {
          if (lastVersion != null && lastVersion > ActiveVersion)
          {
            continue;
          }
          if (current_version != null && current_version < ActiveVersion)
          {
            continue;
          }
        }
        finally
        {
          // Runs on both continue paths too, so lastVersion always holds the previous entry's
          // bound.
          lastVersion = current_version;
        }
        mapped_value = version_value.Value; // finally, we've got a good value
        break;
      }

      if (mapped_value != null)
      {
        this._variables[variable] = mapped_value;
      }
      else
      {
        throw new ArgumentException($"Cannot find a valid value for {variable} in this map (active version: {ActiveVersion})", nameof(maps));
      }
    }

    /// <summary>
    /// Uses Add, so a name that is already defined here throws instead of being overwritten.
    /// </summary>
    public void AppendDefinitions(VariableSubstitutionEngine macros)
    {
      foreach (var group in macros._variables)
      {
        this._variables.Add(group.Key, group.Value);
      }
    }

    /// <summary>
    /// Substitutes {{$varname}} inside a given string with the variable definition.
    /// </summary>
    /// <returns>Template with substituted variables, if found.</returns>
    /// <param name="template">The template to substitute.</param>
    public string Substitute(string template)
    {
      if (!template.Contains("{{$"))
      {
        return template;
      }

      var applied = new StringBuilder();
      var split_template = Regex.Split(template, @"({{\$.+?}})"); //  anything identified by {{$texthere}}

      List<string> failures = new List<string>();
      foreach (var split_template_string in split_template)
      {
        if (split_template_string.StartsWith("{{$"))
        {
          // Removes the three leading characters "{{$" and the two trailing braces, so
          // "{{$smallFont}}" gives "smallFont".
          var substitution = split_template_string.Substring(3, split_template_string.Length - 5);
          var resource = Resolve(substitution);
          if (resource == null)
          {
            failures.Add(substitution);
          }
          else
          {
            applied.Append(resource);
          }
        }
        else
        {
          applied.Append(split_template_string);
        }
      }

      if (failures.Count > 0)
      {
        throw new ArgumentException("Couldn't find variable(s) " + String.Join(", ", failures), "template");
      }
      return applied.ToString();
    }

    private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();
  }

  /// <summary>
  /// Used to map VariableSubstitutionEngine variables to a specific Gtk version.
  /// </summary>
  public struct VariableMapping
  {
    /// <summary>
    /// The last valid version for this Value. Version requirements are satisfied by LastValidVersion >= ActiveVersion.
    /// </summary>
    public GtkVersion? LastValidVersion;

    /// <summary>
    /// The string representation of this variable for this version.
    /// </summary>
    public string Value;

    public VariableMapping(GtkVersion? lastValidVersion, string value)
    {
      LastValidVersion = lastValidVersion;
      Value = value;
    }
  }
}
