using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Practice's throw config choice: "Default" (the item's own throws) and then every config under
/// throwConfigs, named as the editor names them. The list is read again each time it is shown.
/// </summary>
public class ConfigSelect : MonoBehaviour {

    public const string DEFAULT = "Default";
    public Dropdown dropdown;
    /// <summary>The editor's config parent.</summary>
    public Transform throwConfigs;

    ThrowConfig[] getConfigs() {
        return throwConfigs.GetComponentsInChildren<ThrowConfig>(true);
    }

    Dropdown getDropdown() {
        if (!dropdown) {
            dropdown = GetComponent<Dropdown>();
        }
        return dropdown;
    }

    void addItem(List<Dropdown.OptionData> items, string name) {
        var item = new Dropdown.OptionData();
        item.text = name;
        items.Add(item);
    }

    void OnEnable() {
        getDropdown();
        var items = new List<Dropdown.OptionData>();
        addItem(items, DEFAULT);
        foreach (ThrowConfig c in getConfigs()) {
            addItem(items, c.name);
        }
        dropdown.options.Clear();
        dropdown.AddOptions(items);
        if (dropdown.value >= items.Count) {
            dropdown.value = 0;
        }
        dropdown.RefreshShownValue();
    }

    /// <summary>
    /// The chosen config, or null for the default.
    /// </summary>
    public ThrowConfig getConfig() {
        ThrowConfig[] configs = getConfigs();
        int i = getDropdown().value - 1;
        return i >= 0 && i < configs.Length ? configs[i] : null;
    }

    public bool isDefaultConfig(ThrowConfig config) {
        return !config;
    }
}
