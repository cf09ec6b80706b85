/*
 * Shows floating damage text. Add anchors a string at a world position, Update bounces it with a
 * screen-space offset, and LateUpdate ages each entry and removes it after one second. OnGUI
 * projects each entry to the screen and draws it with a one-pixel black shadow.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dorratec
{
    // ダメージ文字クラス
    public class DamageUI : Singleton<DamageUI>
    {
        private const float SPACE = 0.5f;
        public GUISkin SKIN;

        class Data
        {
            public string str;
            public Vector3 pos;
            public float time;
            public Color color;
            public Vector3 screenOffset;
            public Vector3 screenVelocity;
        }

        private Vector3 m_vScreenGravity = new Vector3(0, 1000, 0);

        private List<Data> list = new List<Data>();

        public void Awake()
        {
            // Only the component returned by Instance is kept; any further DamageUI component
            // removes itself.
            if (this != Instance)
            {
                Destroy(this);
                return;
            }
        }

        void Start()
        {
        }

        void Update()
        {
            // 各データを更新
            list.ForEach(obj =>
            {
                // The offset starts at zero and the velocity at -200 in y, pulled back by 1000 per
                // second squared. The first arc reaches about 20 units (200²/2000) and lands after
                // about 0.4 s, then rebounds at 60% speed and peaks near 7.2.
                obj.screenVelocity += m_vScreenGravity * Utils.GetDeltaTime();
                obj.screenOffset += obj.screenVelocity * Utils.GetDeltaTime();

                // 地面に到達
                if (obj.screenOffset.y >= 0)
                {
                    obj.screenOffset = Vector3.zero;
                    obj.screenVelocity.y *= -0.6f;
                }
            });
        }

        public void Add(string str, Vector3 pos, Color color) {

            // ダメージ文字同士の距離チェック
            list.ForEach(obj => {
                // Only the horizontal XZ distance counts; entries within 0.1 of the new position
                // are pushed up by SPACE in world space so the numbers stack instead of
                // overlapping.
                float distance = Vector2.Distance(new Vector2(pos.x, pos.z), new Vector2(obj.pos.x, obj.pos.z));
                if (distance < 0.1f)
                {
                    obj.pos.y += SPACE;
                }
            });

            // ダメージデータ追加
            Data data = new Data();
            data.str = str;
            data.pos = pos;
            data.color = color;
            data.screenVelocity = new Vector3(0, -200, 0);
            list.Add(data);
        }

        void LateUpdate() {
            for(int i = list.Count - 1; i >= 0; --i) {
                list[i].time += Utils.GetDeltaTime();
                if (list[i].time >= 1.0f) {
                    list.Remove(list[i]);
                }
            }
        }

        void OnGUI() {
            if (SKIN)
            {
                GUI.skin = SKIN;
            }
            list.ForEach(obj => {
                Vector3 screenPos = Utils.WorldToScreen(obj.pos) + obj.screenOffset;
                Utils.DrawString(screenPos.x - 10 + 1, screenPos.y + 1, obj.str, Color.black);
                Utils.DrawString(screenPos.x - 10, screenPos.y, obj.str, obj.color);
            });
        }
    }
}
