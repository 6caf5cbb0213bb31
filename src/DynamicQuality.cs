/*
 * At Start, walks qualityList and applies each item whose '|'-separated qualityName matches the
 * current quality level's name, the running platform's name, or "*". PerformQualityAction then
 * switches on qualityAction to turn whole objects on or off, turn a named component on or off, set
 * a property or field from a string, or call a parameterless method. A named component is looked
 * up on each target, and when recursive is set every component of that type under the target is
 * affected too. Items run in list order, so a later matching item can undo an earlier one.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One rule for DynamicQuality, with the names it applies to, the action, the objects it acts on
/// and the member it changes.
/// </summary>
[System.Serializable]
public class QualityItem
{
    /// <summary>
    /// One or more names split on '|', for example "Simple|Good" or "*"; empty entries between
    /// separators are dropped.
    /// </summary>
    public string qualityName;
    /// <summary>
    /// Compared exactly, case included, against Enable, Disable, SetProperty, SetField and
    /// CallMethod; any other text only logs and changes nothing.
    /// </summary>
    public string qualityAction;

    public GameObject[] targets;
    /// <summary>
    /// Type name passed to GetComponent; when empty, Enable and Disable set the whole GameObject
    /// active or inactive instead.
    /// </summary>
    public string component;
    /// <summary>
    /// Name of the property, field or method to use; variableValue is converted to match the
    /// member's type, for example "false", "0.5" or "3".
    /// </summary>
    public string variableName;
    public string variableValue;
    public bool recursive = false;
}
public class DynamicQuality : MonoBehaviour {
    public QualityItem[] qualityList;

    void Start () {
        // Name of the active quality level, for example "Good", compared with each item's names
        // below.
        string current = QualitySettings.names[QualitySettings.GetQualityLevel()];
        foreach (QualityItem item in qualityList) {
            string[] qualityNames = item.qualityName.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string qualityName in qualityNames) {
                // Platform names come from the RuntimePlatform enum, so an entry such as "Android"
                // applies on that platform whatever the quality level.
                if (qualityName == current || qualityName == Application.platform.ToString() || qualityName == "*") {
                    PerformQualityAction(item);
                    // Stops at the first matching name so an item listing both the level and the
                    // platform runs only once.
                    break;
                }
            }
        }
    }

    // A type named by its short name, as a game type or else an engine type.
    static Type ComponentType(string name) {
        return Type.GetType(name) ?? Type.GetType("UnityEngine." + name + ", UnityEngine");
    }

    void PerformQualityAction(QualityItem item) {
        // Items without a targets array are skipped entirely.
        if (item.targets == null) return;

        print("Dynamic quality, " + item.qualityName + " " + item.qualityAction);
        switch (item.qualityAction) {
            case "Enable":
                foreach (GameObject target in item.targets) {
                    if (string.IsNullOrEmpty(item.component)) {
                        target.SetActive(true);
                    } else {
                        // Lookup by type name; gives null when the target has no such component.
                        var component = target.GetComponent(item.component);
                        Component[] targetArray;
                        // The type comes from the found component, or is resolved by name when
                        // the target itself lacks it, and every component of that type on the
                        // target and its children is collected.
                        if (item.recursive)
                            targetArray = target.GetComponentsInChildren(component == null ? ComponentType(item.component) : component.GetType());
                        else
                            targetArray = new Component[] { component };

                        foreach (var targetComponent in targetArray) {
                            var mb = targetComponent as MonoBehaviour;
                            var renderer = targetComponent as Renderer;
                            // Only MonoBehaviour and Renderer have their enabled flag switched; a
                            // null entry or any other component kind fails both casts and is
                            // passed over.
                            if (mb) {
                                mb.enabled = true;
                            } else if (renderer) {
                                renderer.enabled = true;
                            }
                        }
                    }
                }
            break;
            case "Disable":
                foreach (GameObject target in item.targets) {
                    if (string.IsNullOrEmpty(item.component)) {
                        target.SetActive(false);
                    } else {
                        var component = target.GetComponent(item.component);

                        Component[] targetArray;
                        if (item.recursive)
                            targetArray = target.GetComponentsInChildren(component == null ? ComponentType(item.component) : component.GetType());
                        else
                            targetArray = new Component[] { component };

                        foreach (var targetComponent in targetArray) {
                            var mb = targetComponent as MonoBehaviour;
                            var renderer = targetComponent as Renderer;
                            if (mb) {
                                mb.enabled = false;
                            } else if (renderer) {
                                renderer.enabled = false;
                            }
                        }
                    }
                }

            break;
            case "SetProperty":
                foreach (GameObject target in item.targets) {
                    var component = target.GetComponent(item.component);
                    Component[] targetArray;
                    if (item.recursive)
                        targetArray = target.GetComponentsInChildren(component == null ? ComponentType(item.component) : component.GetType());
                    else
                        targetArray = new Component[] { component };

                    foreach (var targetComponent in targetArray) {
                        // A target without the component is passed over.
                        if (targetComponent == null) continue;
                        // The property is looked up by name on the component's runtime type, so
                        // only public members are found.
                        PropertyInfo p = targetComponent.GetType().GetProperty(item.variableName);
                        // The text is parsed for bool, float, int and enum properties; properties of
                        // any other type receive the raw string.
                        if (p.PropertyType == typeof(bool)) {
                            p.SetValue(targetComponent, bool.Parse(item.variableValue), null);
                        } else if (p.PropertyType == typeof(float)) {
                            p.SetValue(targetComponent, float.Parse(item.variableValue, CultureInfo.InvariantCulture), null);
                        } else if (p.PropertyType == typeof(int)) {
                            p.SetValue(targetComponent, int.Parse(item.variableValue), null);
                        } else if (p.PropertyType.IsEnum) {
                            p.SetValue(targetComponent, Enum.Parse(p.PropertyType, item.variableValue), null);
                        } else {
                            p.SetValue(targetComponent, item.variableValue, null);
                        }
                    }
                }
            break;
            case "SetField":
                foreach (GameObject target in item.targets)
                {
                    var component = target.GetComponent(item.component);
                    Component[] targetArray;
                    if (item.recursive)
                        targetArray = target.GetComponentsInChildren(component == null ? ComponentType(item.component) : component.GetType());
                    else
                        targetArray = new Component[] { component };

                    foreach (var targetComponent in targetArray)
                    {
                        if (targetComponent == null) continue;
                        // The field is looked up by public name on the component's runtime type,
                        // then given the parsed value for bool, float, int, string or enum.
                        FieldInfo f = targetComponent.GetType().GetField(item.variableName);
                        if (f.FieldType == typeof(bool))
                        {                                
                            f.SetValue(targetComponent, bool.Parse(item.variableValue));
                        }
                        else if (f.FieldType == typeof(float))
                        {
                            f.SetValue(targetComponent, float.Parse(item.variableValue, CultureInfo.InvariantCulture));
                        }
                        else if (f.FieldType == typeof(int))
                        {
                            f.SetValue(targetComponent, int.Parse(item.variableValue));
                        }
                        else if (f.FieldType == typeof(string))
                        {
                            f.SetValue(targetComponent, item.variableValue);
                        }
                        else if (f.FieldType.IsEnum)
                        {
                            f.SetValue(targetComponent, Enum.Parse(f.FieldType, item.variableValue));
                        }
                        else
                        {
                            // Fields of any other type are set to null, whatever variableValue
                            // holds.
                            f.SetValue(targetComponent, null);
                        }
                    }
                }
                break;
            case "CallMethod":
                foreach (GameObject target in item.targets)
                {
                    var component = target.GetComponent(item.component);
                    Component[] targetArray;
                    if (item.recursive)
                        targetArray = target.GetComponentsInChildren(component == null ? ComponentType(item.component) : component.GetType());
                    else
                        targetArray = new Component[] { component };

                    foreach (var targetComponent in targetArray)
                    {
                        if (targetComponent == null) continue;
                        MethodInfo mi = targetComponent.GetType().GetMethod(item.variableName);
                        // Only methods without parameters are invoked; a method that takes
                        // arguments is skipped.
                        if (mi.GetParameters().Length == 0)
                        {
                            mi.Invoke(targetComponent, new object[] { });
                        }
                    }
                }
                break;
            default:
            break;
        }
    }
}
