// 'screen': what a player would see. The scene's name, each active text, the selected and the
// non-interactable menu items, toggles and sliders with their values, and in battle each unit that can be hit with
// its position and hit points, and each pickup with its position. What is scaled to nothing is not seen.
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class ScreenReport
    {
        public static void Print(TextWriter output)
        {
            output.WriteLine($"scene: {SceneManager.GetActiveScene().name}");
            foreach (GameObject go in PlayerLoop.Objects())
            {
                if (!go.activeInHierarchy || ScaledAway(go.transform)) continue;
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (c is Behaviour b && !b.enabled) continue;
                    switch (c)
                    {
                        case Text t when t.text.Length > 0: output.WriteLine($"text: {t.text}"); break;
                        case TMP_Text t when t.text.Length > 0: output.WriteLine($"text: {t.text}"); break;
                        case Toggle t: output.WriteLine($"toggle {go.name}: {(t.isOn ? "on" : "off")}{State(t)}"); break;
                        case Slider s: output.WriteLine($"slider {go.name}: {s.value.ToString(CultureInfo.InvariantCulture)}{State(s)}"); break;
                        case Selectable s when Selected(s) || !s.interactable: output.WriteLine($"item {go.name}{State(s)}"); break;
                        case Damageable d: output.WriteLine($"unit {go.name} at {Place(go)} hp {Number(d.getHp())}/{Number(d.maxhp)}"); break;
                        case CoinPickup _: case MedalPickup _: case WeaponPickup _: output.WriteLine($"pickup {go.name} at {Place(go)}"); break;
                    }
                }
            }
        }

        static bool ScaledAway(Transform t) => t != null && (t.localScale == Vector3.zero || ScaledAway(t.parent));

        static string Place(GameObject go) => $"({Number(go.transform.position.x)}, {Number(go.transform.position.y)})";

        static string Number(float f) => (Mathf.Round(f * 10f) / 10f).ToString(CultureInfo.InvariantCulture);

        static bool Selected(Selectable s) => EventSystem.current.currentSelectedGameObject == s.gameObject;

        static string State(Selectable s) => (Selected(s) ? " (selected)" : "") + (s.interactable ? "" : " (disabled)");
    }
}
