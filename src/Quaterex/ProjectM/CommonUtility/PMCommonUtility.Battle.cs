/*
 * Bridges simulator integers and Unity scene positions both ways, resolves a touched scene point
 * to a field cell, picks an effect's attach point from its file name, and sorts objects by client
 * tag.
 */
using UnityEngine;
using Quaterex.ProjectM.BattleSimulater;

namespace Quaterex.ProjectM.CommonUtility
{
    /// <summary>
    /// The battle scene's coordinates: one scene unit is 1000 simulator units, on x and y.
    /// </summary>
    public static partial class PMCommonUtility
    {
        public enum EffectAttachType
        {
            Body,
            Head,
            Foot,
            Camera,
        }

        public static Vector3 TransferSimulatorPointToScene(Vector2D point)
        {
            return new Vector3(point.X / 1000f, point.Y / 1000f, 0f);
        }

        public static Vector2D GetSimulatorPositionWithScenePosition(Vector3 position)
        {
            // Rounds rather than truncates, so float error in the scene value cannot drop it a
            // unit: 1.4999f still gives 1500.
            return new Vector2D((int)System.Math.Round(position.x * 1000), (int)System.Math.Round(position.y * 1000));
        }

        /// <summary>
        /// The field cell under a scene point, or (-1, -1) off the field.
        /// </summary>
        public static Vector2D CheckTouchNearestGrid(Vector3 position)
        {
            Vector2D sim = GetSimulatorPositionWithScenePosition(position);
            // Adding 5000 puts column 0's centre at 0, and adding half a cell moves the cell edges
            // midway between centres: sim.X -4100 gives 1900/2000 = 0, and -3900 gives 1.
            int half = BattleFieldDefine.GridSize / 2;
            int x = (sim.X + 5000 + half) / BattleFieldDefine.GridSize, y = (sim.Y + 2000 + half) / BattleFieldDefine.GridSize;
            // Integer division truncates toward zero, so a point such as sim.X -6500 would also
            // give cell 0; this range check, with upper edges excluded, rejects it.
            bool inside = sim.X >= -6000 && sim.X < 6000 && sim.Y >= -3000 && sim.Y < 3000;
            return inside ? new Vector2D(x, y) : new Vector2D(-1, -1);
        }

        /// <summary>
        /// Effect prefabs name where they go: "_head", "_foot", "_camera"; others sit on the body.
        /// </summary>
        public static EffectAttachType GetEffectAttachTypeFromAssetPath(string path)
        {
            // Matching is on the suffix of the lowercased file name, so "FX_Hit_FOOT.prefab"
            // yields Foot.
            string name = System.IO.Path.GetFileNameWithoutExtension(path).ToLowerInvariant();
            foreach (EffectAttachType type in new[] { EffectAttachType.Head, EffectAttachType.Foot, EffectAttachType.Camera })
            {
                if (name.EndsWith("_" + type.ToString().ToLowerInvariant()))
                {
                    return type;
                }
            }
            return EffectAttachType.Body;
        }

        public static bool OnCheckArmy(GameObject obj)
        {
            return obj.tag == ClientDefine.TAG_ARMY_CHARACTER;
        }

        public static bool OnCheckEnemy(GameObject obj)
        {
            return obj.tag == ClientDefine.TAG_ENEMY_CHARACTER;
        }

        public static bool OnCheckArmyArea(GameObject obj)
        {
            return obj.tag == ClientDefine.TAG_ARMY_AREA;
        }
    }
}
