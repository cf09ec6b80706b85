/*
 * Shows four kinds of grid range markers (select, move, firing, attack), each kept in its own list
 * of prefab instances. SetRange rebuilds a list when the position count changes and then places
 * each marker at a grid index. Update scrolls a shared "_UOffset" shader value on the markers'
 * child renderers every frame. GetRaycastHitIndex puts only one kind on the "Range" layer and
 * casts a ray from the mouse to find which marker's grid index is under the cursor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dorratec
{
    /// <summary>
    /// 選択可能表示等のUIクラス
    /// </summary>
    public class RangeUI : MonoBehaviour
    {
        /// <summary>
        /// Set to zero whenever SetRange rebuilds a marker list, and advanced by the frame delta in
        /// LateUpdate.
        /// </summary>
        private float                               m_fBlinkTimer;          // 点滅用のタイマー
        private List<GameObject>                    m_RangeSelect = new List<GameObject>();     // 選択範囲
        private List<GameObject>                    m_RangeMove = new List<GameObject>();       // 移動範囲
        private List<GameObject>                    m_RangeFiring = new List<GameObject>();     // 射撃範囲
        private List<GameObject>                    m_RangeAttack = new List<GameObject>();     // 攻撃範囲
        /// <summary>
        /// Scroll value shared by all four marker kinds, so every marker's texture moves in step.
        /// </summary>
        private float                               m_fUOffset;

        void Start()
        {
        }

        void Update()
        {
            // マテリアルを操作
            m_RangeSelect.ForEach(obj =>
            {
                // Only each marker's child renderers get the offset; the marker root's own
                // renderer is left as it is.
                for (int i = 0; i < obj.transform.childCount; ++i)
                {
                    obj.transform.GetChild(i).renderer.material.SetFloat("_UOffset", m_fUOffset);
                }
            });
            m_RangeMove.ForEach(obj =>
            {
                for (int i = 0; i < obj.transform.childCount; ++i)
                {
                    obj.transform.GetChild(i).gameObject.renderer.material.SetFloat("_UOffset", m_fUOffset);
                }
            });
            m_RangeFiring.ForEach(obj =>
            {
                for (int i = 0; i < obj.transform.childCount; ++i)
                {
                    obj.transform.GetChild(i).renderer.material.SetFloat("_UOffset", m_fUOffset);
                }
            });
            m_RangeAttack.ForEach(obj =>
            {
                for (int i = 0; i < obj.transform.childCount; ++i)
                {
                    obj.transform.GetChild(i).renderer.material.SetFloat("_UOffset", m_fUOffset);
                }
            });

            // テクスチャのオフセット
            m_fUOffset += 2.0f * Utils.GetDeltaTime();
            // The offset grows by 2 per second, so it wraps about every half second. For example,
            // 0.98 plus 2 × 0.016 gives 1.012, which wraps to 0.012.
            if (m_fUOffset > 1.0f) {
                m_fUOffset -= 1.0f;
            }
        }

        void LateUpdate()
        {
            m_fBlinkTimer += Utils.GetDeltaTime();
        }

        /// <summary>
        /// 範囲UI設定
        /// </summary>
        /// <param name="type">0.選択可能表示 1.移動可能表示 2.攻撃可能表示(射撃) 3.攻撃可能表示</param>
        /// <param name="pos">位置</param>
        public void SetRange(int type, List<INT3> pos)
        {
            // If type is not 0 to 3, target stays this new list, which no field holds, and
            // prefabName stays empty.
            List<GameObject>        target = new List<GameObject>();
            string                  prefabName = string.Empty;
            int                     num = pos.Count;

            switch (type)
            {
            case 0:
                target = m_RangeSelect;
                prefabName = "RangeSelect";
                break;
            case 1:
                target = m_RangeMove;
                prefabName = "RangeMove";
                break;
            case 2:
                target = m_RangeFiring;
                prefabName = "RangeFiring";
                break;
            case 3:
                target = m_RangeAttack;
                prefabName = "RangeAttack";
                break;
            }

            // 個数一致
            if (target.Count != num)
            {
                m_fBlinkTimer = 0.0f;

                // 一旦破棄
                for (int i = 0; i < target.Count; ++i)
                {
                    GameObject.DestroyObject(target[i]);
                }
                target.Clear();
                
                // 個数分生成
                for (int i = 0; i < num; ++i)
                {
                    // Loads the prefab from a Resources folder as "Dorratec/<prefabName>". Each
                    // marker starts on the Range layer.
                    GameObject marker = (GameObject)GameObject.Instantiate(Resources.Load("Dorratec/" + prefabName));
                    // Each new marker starts on the Range layer. GetRaycastHitIndex later moves
                    // every kind except the one asked for to Default.
                    marker.layer = LayerMask.NameToLayer("Range");
                    target.Add(marker);
                }
            }
            // 位置設定
            for (int i = 0; i < num; ++i)
            {
                // Marker i goes to grid index pos[i]. GetRaycastHitIndex maps a hit position back
                // to an index with Utils.PositionToIndex.
                target[i].transform.position = Utils.IndexToPosition(pos[i]);
            }
        }

        /// <summary>
        /// レイキャストを飛ばし、範囲UIにヒットした場合はその位置を返す
        /// </summary>
        public INT3 GetRaycastHitIndex(int type)
        {
            // If type is not 0 to 3, target stays empty. Every marker then ends on Default, the
            // ray hits nothing, and the method returns null.
            List<GameObject>        target = new List<GameObject>();
            for (int i = 0; i < m_RangeSelect.Count; ++i)
            {
                m_RangeSelect[i].layer = LayerMask.NameToLayer("Default");
            }
            for (int i = 0; i < m_RangeMove.Count; ++i)
            {
                m_RangeMove[i].layer = LayerMask.NameToLayer("Default");
            }
            for (int i = 0; i < m_RangeFiring.Count; ++i)
            {
                m_RangeFiring[i].layer = LayerMask.NameToLayer("Default");
            }
            for (int i = 0; i < m_RangeAttack.Count; ++i)
            {
                m_RangeAttack[i].layer = LayerMask.NameToLayer("Default");
            }
            switch (type)
            {
            case 0:
                target = m_RangeSelect;
                break;
            case 1:
                target = m_RangeMove;
                break;
            case 2:
                target = m_RangeFiring;
                break;
            case 3:
                target = m_RangeAttack;
                break;
            }
            // Only the chosen kind stays on Range, so the ray can hit only those markers. The
            // layer changes remain in place after the method returns.
            for (int i = 0; i < target.Count; ++i)
            {
                target[i].layer = LayerMask.NameToLayer("Range");
            }

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();

            INT3 ret = null;

            // Raycast takes a bitmask, so the Range layer number is turned into its bit.
            int layerMask = 1 << LayerMask.NameToLayer("Range");
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                // The hit object's world position is mapped back to a grid index. The result is
                // null when nothing on the Range layer is hit.
                ret = Utils.PositionToIndex(hit.transform.position);
            }

            return ret;
        }

        /// <summary>
        /// すべてのUIのレンダリング用のレイヤーを設定
        /// </summary>
        public void SetRenderLayer(string name)
        {
            // Each marker's root transform is passed to Utils.SetRenderLayer with the given layer
            // name, for all four kinds.
            m_RangeSelect.ForEach(obj => {
                Utils.SetRenderLayer(obj.transform, name);
            });
            m_RangeMove.ForEach(obj => {
                Utils.SetRenderLayer(obj.transform, name);
            });
            m_RangeFiring.ForEach(obj => {
                Utils.SetRenderLayer(obj.transform, name);
            });
            m_RangeAttack.ForEach(obj => {
                Utils.SetRenderLayer(obj.transform, name);
            });
        }

    }
}
