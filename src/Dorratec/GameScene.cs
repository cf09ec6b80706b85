/*
 * Runs one turn-based tactics match as a per-frame state machine. Start builds the stage and
 * spawns units from spawn events or network selections, then sets up the camera and the point
 * stakes. Update then takes each turn through planning (pick a unit, one cell per mobility step, a
 * spell and a target), the exchange of plans (the AI in single play, CSV over RPC in network
 * play), resolution in Run, judging and the result screen. Run advances a slot counter that
 * schedules each unit's moves by its move delay and each spell by move delay plus spell delay,
 * resolving spells in the fixed m_listAttackOrder groups. OffsetAttackRange turns a spell's range
 * into stage cells for the planning preview, the real attack, the AI's scoring and conflict
 * checks. Shared state is m_UnitList, whose order gives the unit numbers sent between peers, and
 * m_fTime, which LateUpdate advances after Update.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dorratec
{
    /// <summary>
    /// A MonoBehaviour that expects a RangeUI on its own object and scene objects named Stage,
    /// Canvas_Game, Canvas_ActMenu and Canvas_Memo, all looked up once in Start.
    /// </summary>
    public class GameScene : MonoBehaviour
    {
        /// <summary>
        /// Created in Start on the object named Stage; it supplies chips, events, placed objects
        /// and GetTopIndex, and GetTopIndex(x) == x is used throughout as the test for "x is on the
        /// top surface".
        /// </summary>
        Stage m_Stage;
        /// <summary>
        /// Stage cell under the mouse cursor for this frame, or null when the raycast misses the
        /// stage; it is refreshed near the top of every Update, before the state switch reads it.
        /// </summary>
        INT3 m_rHit;
        /// <summary>
        /// Every live unit. A unit's position in this list is its unit number, used by SetActData
        /// planning, the network CSV and RecvActData, so adding or deleting a unit changes the
        /// numbers of the units after it.
        /// </summary>
        List<Unit> m_UnitList = new List<Unit>();
        /// <summary>
        /// Current top-level state and its value on the previous frame, compared in Update to find
        /// the first frame of a state. The default DEPLOY_UNIT differs from the INIT that Start
        /// sets, so INIT counts as just entered on the first frame.
        /// </summary>
        enumGameState m_eState, m_ePreState;
        /// <summary>
        /// Unit being planned; SEL_UNIT clears it every frame, so it is non-null in the later
        /// planning states only because a click picked it.
        /// </summary>
        Unit m_rSelectedUnit;
        /// <summary>
        /// Cells chosen so far for the selected unit, one per mobility step and in order; picking
        /// the cell the unit already ends on means it waits for that step.
        /// </summary>
        List<INT3> m_n3TmpGlobalMove = new List<INT3>();

        /// <summary>
        /// Target cell chosen in SEL_ATKPOS, stored in global stage coordinates.
        /// </summary>
        INT3 m_n3TmpAtk = new INT3();
        /// <summary>
        /// Spell chosen in SEL_SPELL as an index into the unit's spells; -1 means the unit does
        /// nothing after moving.
        /// </summary>
        int m_nTmpSpell = -1;
        /// <summary>
        /// Resolution sub-state inside Run and its value on the previous call. Both default to
        /// INIT, so an entry into INIT may not register as a change, which is why the INIT case
        /// resets m_fTime itself.
        /// </summary>
        enumRunState m_eRunState, m_ePreRunState;
        /// <summary>
        /// Time slot of resolution: a unit moves during the slot equal to its move delay and casts
        /// during the slot equal to move delay plus spell delay, e.g. delays 1 and 2 cast in slot
        /// 3.
        /// </summary>
        int m_nRunStep;
        /// <summary>
        /// Index of the single-cell move animating within the current slot, with its previous value
        /// for change detection.
        /// </summary>
        int m_nMoveStep, m_nPreMoveStep;
        /// <summary>
        /// Position in m_listAttackOrder of the spell group resolving within the current slot.
        /// </summary>
        int m_nAttackOrder;
        /// <summary>
        /// Groups resolved one after another inside a slot: index 0 collects every spell whose name
        /// is not in the list, index 1 only Spell_ykr2 and index 2 only Spell_alc1, so those two
        /// resolve after all other spells of the same slot, in that order.
        /// </summary>
        readonly List<string> m_listAttackOrder = new List<string>(){
            "others",
            "Spell_ykr2",//skr
            "Spell_alc1",//kw
        };
        /// <summary>
        /// Starts at -1 so the first INIT makes it 0; it tags the plans sent over the network, and
        /// only plans for the current turn are accepted.
        /// </summary>
        int m_nTurn = -1;
        int m_nPhase;
        bool m_bChangedBattleStep;
        /// <summary>
        /// Seconds since the current run sub-state or move step began. LateUpdate adds to it after
        /// Update, so a reset made during Update reads exactly 0 for the rest of that frame.
        /// </summary>
        float m_fTime;

        /// <summary>
        /// Orbit camera: cameraSize is the zoom passed to CameraWork, cameraDist the orbit radius,
        /// cameraBasePosition the point looked at and cameraBaseAngle the pitch and yaw of the
        /// orbit.
        /// </summary>
        CameraWork cameraWork;
        float cameraSize = 4, cameraDist = 15;
        Vector3 cameraBasePosition = new Vector3(0, 2, 0), cameraBaseAngle = new Vector3(45, 135, 0);

        /// <summary>
        /// One unit's plan in the shape SetActData takes: unit number, spell index (-1 for none),
        /// global target cell and the cell of each move step. A plain new leaves move unset (null),
        /// so code that does not assign every field calls Init first.
        /// </summary>
        struct TActData
        {
            public int index, spell;
            public INT3 attack;
            public List<INT3> move;

            /// <summary>
            /// Gives the plan the "no unit, no spell" markers and an empty move list, which
            /// RecvActData relies on before adding cells.
            /// </summary>
            public void Init()
            {
                index = -1;
                spell = -1;
                attack = new INT3();
                move = new List<INT3>();
            }
        };

        /// <summary>
        /// Draws highlighted cell sets in numbered slots: 0 the hovered cell, 1 the move
        /// candidates, 2 the spell's firing cells and 3 the previewed attack area.
        /// </summary>
        RangeUI m_RangeUI;
        /// <summary>
        /// Peer's last reported game state, set by RecvOtherState and read by the away check in
        /// Update.
        /// </summary>
        enumGameState m_eOtherState;
        /// <summary>
        /// m_nReceivedTurn is the turn for which this side holds the peer's plans;
        /// m_nOtherReceivedTurn is the turn the peer says it holds ours. Both start at -1 so no
        /// turn matches before data arrives.
        /// </summary>
        int m_nReceivedTurn = -1, m_nOtherReceivedTurn = -1;

        /// <summary>
        /// Keyed interval checks used to pace the periodic network sends.
        /// </summary>
        Timer m_Timer;
        /// <summary>
        /// Full-screen effect on the main camera, enabled only while some unit holds TheWorld.
        /// </summary>
        TheWorldShader m_TheWorldShader;
        Canvas_Game m_GameCanvas;
        Canvas_ActMenu m_ActCanvas;
        Canvas_Memo m_MemoCanvas;

        /// <summary>
        /// Keys of the local player's units at the start of the match; the network result screen
        /// credits each with join, win, loss, draw, death and points.
        /// </summary>
        List<string> m_ExamineesKey = new List<string>();
        /// <summary>
        /// True on frames when at least one unit holds TheWorld; recomputed at the top of every
        /// Update.
        /// </summary>
        bool m_bTheWorld;

        /// <summary>
        /// Rating change applied on a network win or loss, worked out in Start from the two icon
        /// ranks.
        /// </summary>
        int m_nPointWhenWin, m_nPointWhenLose;

        /// <summary>
        /// Outcome of the match; NONE until SetResult records the first result, after which it
        /// never changes.
        /// </summary>
        Result m_eResult;

        void Start()
        {
            // The Stage component is added at run time to the scene object named Stage, so that
            // object must exist when the scene starts.
            m_Stage = GameObject.Find("Stage").AddComponent<Stage>();
            // Averages the height of top chips, those with no chip directly above, to centre the
            // camera vertically; e.g. top chips at y 0, 0 and 3 average 1, so the camera looks at
            // height 2.
            float fMean = 0;
            int numTopChips = 0;
            for (int i = 0; i < m_Stage.GetNumChips(); i++)
            {
                INT3 n3Pos = m_Stage.GetChip(i).GetIndex();
                if (null == m_Stage.GetChip(n3Pos + new INT3(0, 1, 0)))
                {
                    fMean += n3Pos.y;
                    numTopChips++;
                }
            }
            // Guards the division; with no top chips the mean stays 0 and the look height is 1.
            if (numTopChips > 0)
            {
                fMean /= numTopChips;
            }
            cameraBasePosition.y = fMean + 1;

            // The two players view the stage from opposite sides: yaw 135 for player 0 and 315,
            // half a turn round, for every other player number.
            if (Global.nPlayerNo == 0)
            {
                cameraBaseAngle = new Vector3(45, 135, 0);
            }
            else
            {
                cameraBaseAngle = new Vector3(45, 315, 0);
            }
            cameraWork = Utils.SafeAddComponent(Camera.main.gameObject, "CameraWork") as CameraWork;
            cameraWork.SetSize(cameraSize);
            // The starting orbit position is the look point plus the up vector rotated by pitch
            // and yaw and scaled by cameraDist; MoveCamera recomputes it the same way every frame.
            cameraWork.SetPosition(cameraBasePosition + Quaternion.Euler(cameraBaseAngle) * Vector3.up * cameraDist);
            cameraWork.SetLook(cameraBasePosition);

            m_TheWorldShader = Camera.main.gameObject.AddComponent<TheWorldShader>();

            // The TheWorld camera prefab is parented to the main camera so it moves with it, and
            // its name is passed through Utils.DeleteCloneString.
            GameObject obj = Instantiate(Resources.Load("Dorratec/TheWorldCamera")) as GameObject;
            obj.name = Utils.DeleteCloneString(obj.name);
            obj.transform.parent = Camera.main.transform;

            // Single play takes units from the stage's Spawn events; an event whose cell already
            // holds a unit is skipped, so a cell gets at most one unit.
            if (Global.ePlayMode == enumPlayMode.SINGLE)
            {
                for (int i = 0; i < m_Stage.GetNumEvents(); i++)
                {
                    StageObject ev = m_Stage.GetEvent(i);
                    if (GetUnit(ev.GetIndex()))
                    {
                        continue;
                    }
                    switch (ev.name)
                    {
                        case "Spawn":
                            {
                                Spawn sp = ev.GetComponent<Spawn>();
                                // The prefab's own name selects which unit resource is loaded, and
                                // the event's TEAM decides the side.
                                Unit unit = AddUnit("Dorratec/Unit/" + sp.PREFAB.name, sp.TEAM);
                                unit.SetIndex(ev.GetIndex());
                                Vector3 v = Utils.IndexToGroundPosition(ev.GetIndex());
                                unit.SetPosition(v);
                                // Height is dropped so the unit turns only in the ground plane to
                                // face the stage origin; a unit spawned exactly at the origin
                                // keeps its prefab rotation because there is no direction to face.
                                v.y = 0;
                                if (v != Vector3.zero)
                                {
                                    unit.SetRotation(Quaternion.LookRotation(-v.normalized));
                                }
                                // MAX_SP events give the unit int.MaxValue SP, so no spell cost
                                // can ever exceed it and every spell button stays enabled.
                                if (sp.MAX_SP)
                                {
                                    unit.SetSP(int.MaxValue);
                                }
                                // Only the local player's units are recorded, by prefab name minus
                                // the Unit_ prefix, e.g. Unit_yam becomes yam, which matches the
                                // keys in GameSettings.m_UnitData.
                                if (Global.nPlayerNo == sp.TEAM)
                                {
                                    m_ExamineesKey.Add(sp.PREFAB.name.Replace("Unit_", string.Empty));
                                }
                            }
                            break;
                    }
                }
            }
            else if (Global.ePlayMode == enumPlayMode.NETWORK)
            {
                // Network play builds units from the selection array in slot order: -1 marks an
                // empty slot, slots 0 to 3 belong to team 0 and slots 4 and up to team 1. That
                // list order is what the unit numbers exchanged over RPC index into.
                for (int p = 0; p < Global.nSelectedUnits.Length; p++)
                {
                    int no = Global.nSelectedUnits[p];
                    if (no == -1)
                    {
                        continue;
                    }
                    string key = GameSettings.m_UnitData[no].key;
                    string name = "Dorratec/Unit/Unit_" + key;
                    int team = 0;
                    if (p >= 4)
                    {
                        team = 1;
                    }
                    AddUnit(name, team);
                    if (Global.nPlayerNo == team)
                    {
                        m_ExamineesKey.Add(key);
                    }
                }
                // Each unit, in list order, takes the first Start event not yet holding a unit on
                // its team's half: z below 0 for team 0 and z above 0 for team 1. Units then face
                // the stage origin in the ground plane.
                m_UnitList.ForEach((Unit unit) =>
                {
                    for (int j = 0; j < m_Stage.GetNumEvents(); j++)
                    {
                        StageObject ev = m_Stage.GetEvent(j);
                        if (GetUnit(ev.GetIndex()))
                        {
                            continue;
                        }
                        if (ev.name == "Start" && unit.GetTeam() == 0 && ev.GetIndex().z < 0 ||
                            ev.name == "Start" && unit.GetTeam() == 1 && ev.GetIndex().z > 0)
                        {
                            unit.SetIndex(ev.GetIndex());
                            Vector3 v = Utils.IndexToGroundPosition(ev.GetIndex());
                            unit.SetPosition(v);
                            v.y = 0;
                            unit.SetRotation(Quaternion.LookRotation(-v.normalized));
                            break;
                        }
                    }
                });
                // In KING mode the first unit of each team in list order is made that team's king;
                // JUDGE later ends the match when a king is gone.
                if (Global.eGameMode == enumGameMode.KING)
                {
                    m_UnitList.Find((Unit unit) =>
                    {
                        return unit.GetTeam() == 0;
                    }).SetSpecialState("King");
                    m_UnitList.Find((Unit unit) =>
                    {
                        return unit.GetTeam() == 1;
                    }).SetSpecialState("King");
                }
            }

            // RangeUI must sit on this same object; the timer is added here so its keyed checks
            // start counting from scene start.
            m_RangeUI = GetComponent<RangeUI>();
            m_Timer = gameObject.AddComponent<Timer>();

            m_GameCanvas = GameObject.Find("Canvas_Game").GetComponent<Canvas_Game>();
            m_ActCanvas = GameObject.Find("Canvas_ActMenu").GetComponent<Canvas_ActMenu>();
            m_MemoCanvas = GameObject.Find("Canvas_Memo").GetComponent<Canvas_Memo>();
            // The memo panel stays hidden until spell choice shows it for a hovered button.
            m_MemoCanvas.gameObject.SetActive(false);

            m_eState = enumGameState.INIT;

            // Point stakes follow the rank gap: with the peer's icon rank 5 and ours 3, a win is
            // max(1, 5-3+1) = 3 (4 in RANDOM mode) and a loss min(-1, 5-3-1) = -1; with the ranks
            // reversed a win is 1 and a loss -3.
            if (Global.ePlayMode == enumPlayMode.NETWORK)
            {
                int myRank = GameSettings.m_UnitData.Find((GameSettings.UnitData unitData) =>
                {
                    return GameSettings.strIcon == unitData.key;
                }).GetRank();
                m_nPointWhenWin = Mathf.Max(1, Global.nOthersIconRank - myRank + 1);
                if (Global.eGameMode == enumGameMode.RANDOM)
                {
                    m_nPointWhenWin += 1;
                }
                m_nPointWhenLose = Mathf.Min(-1, Global.nOthersIconRank - myRank - 1);
                // The loss value is stored and saved as the disconnect penalty before play begins;
                // the back button on the result screen sets it back to 0 and saves again.
                GameSettings.nDisconnectPenalty = m_nPointWhenLose;

                GameSettings.Save();
            }
        }

        void Update()
        {
            // Nothing runs while a scene load is in progress, not even camera input.
            if (Singleton<SceneMgr>.Instance.IsLoading())
            {
                return;
            }
            MoveCamera();

            // bJustChange is true only on the first frame of a state; SEL_SPELL and RUN use it for
            // one-time setup.
            bool bJustChange = false;
            if (m_ePreState != m_eState)
            {
                bJustChange = true;
            }
            m_ePreState = m_eState;

            // Any unit holding TheWorld turns on the shader and moves range highlights to the
            // TheWorld render layer; this is checked every frame, so the effect ends as soon as no
            // unit holds the state.
            Unit theWorldUnit = m_UnitList.Find((Unit unit) =>
            {
                return unit.GetSpecialState("TheWorld");
            });
            m_bTheWorld = theWorldUnit != null;
            m_TheWorldShader.enabled = m_bTheWorld;
            if (m_bTheWorld)
            {
                m_RangeUI.SetRenderLayer("TheWorld");
            }
            else
            {
                m_RangeUI.SetRenderLayer("Default");
            }

            // Slot 0 always shows only the hovered cell, or nothing when the cursor misses the
            // stage.
            m_rHit = m_Stage.GetRaycastHitIndex();

            if (null != m_rHit)
            {
                m_RangeUI.SetRange(0, new List<INT3>() { m_rHit });
            }
            else
            {
                m_RangeUI.SetRange(0, new List<INT3>());
            }

            switch (m_eState)
            {
                // Lets the player click a cell to select its unit, and pressing Return moves
                // straight to COMMUNICATE.
                case enumGameState.DEPLOY_UNIT:
                    {
                        if (InputtedNext())
                        {
                            if (null != m_rHit)
                            {
                                m_rSelectedUnit = GetUnit(m_rHit);
                            }
                        }
                        else if (Input.GetKeyDown(KeyCode.Return))
                        {
                            m_eState = enumGameState.COMMUNICATE;
                        }
                    }
                    break;
                case enumGameState.INIT:
                    {
                        // Starts a turn: the counter advances, every unit's Init runs, and the
                        // planning buffers for move, spell and target are reset.
                        m_nTurn++;
                        for (int j = 0; j < m_UnitList.Count; j++)
                        {
                            m_UnitList[j].Init();
                        }

                        m_eState = enumGameState.SEL_UNIT;
                        m_n3TmpGlobalMove.Clear();
                        m_nTmpSpell = -1;
                        m_n3TmpAtk = new INT3();


                        Debug.Log("-------------------- Turn " + m_nTurn + " --------------------");

                        // When no unit of the local player can act (every one reports IsStop, or
                        // there are none) planning is skipped and the turn goes straight to
                        // COMMUNICATE; otherwise the ready button is enabled.
                        if (null == m_UnitList.Find((Unit unit) =>
                        {
                            return unit.GetTeam() == Global.nPlayerNo && !unit.IsStop();
                        }))
                        {
                            m_eState = enumGameState.COMMUNICATE;
                        }
                        else
                        {
                            m_GameCanvas.SetReadyButtonInteractable(true);
                        }
                    }
                    break;
                case enumGameState.SEL_UNIT:
                    {
                        // Selection is cleared every frame while waiting, and a click on a cell
                        // holding a unit moves on. Any unit can be picked here, but SET_ACTION
                        // stores plans only for the local player's team.
                        m_rSelectedUnit = null;

                        if (InputtedNext())
                        {
                            if (null != m_rHit)
                            {
                                m_rSelectedUnit = GetUnit(m_rHit);
                                if (null != m_rSelectedUnit)
                                {
                                    m_eState = enumGameState.SEL_MOVEPOS;
                                }
                            }
                        }
                    }
                    break;
                case enumGameState.SEL_MOVEPOS:
                    // The action menu sits at the screen point one unit above the selected unit
                    // and shows the steps left, mobility minus steps already chosen.
                    m_ActCanvas.SetShowMode(0);
                    {
                        Vector3 screenPosition = Camera.main.WorldToScreenPoint(m_rSelectedUnit.GetPosition() + new Vector3(0, 1, 0));
                        m_ActCanvas.SetPosition(screenPosition);
                    }
                    m_ActCanvas.SetMoveStep(m_rSelectedUnit.GetMobility() - m_n3TmpGlobalMove.Count);
                    {
                        // Candidates are the cell the last chosen step ends on (the unit's own
                        // cell before any step) and its four side neighbours, each lifted to the
                        // top surface; choosing the same cell again means waiting for a step.
                        int mobility = m_rSelectedUnit.GetMobility();
                        INT3 pos = new INT3();
                        if (m_n3TmpGlobalMove.Count == 0)
                        {
                            pos = m_rSelectedUnit.GetIndex();
                        }
                        else
                        {
                            pos = m_n3TmpGlobalMove[m_n3TmpGlobalMove.Count - 1];
                        }
                        List<INT3> range = new List<INT3>();
                        range.Add(pos);
                        range.Add(pos + new INT3(1, 0, 0));
                        range.Add(pos + new INT3(-1, 0, 0));
                        range.Add(pos + new INT3(0, 0, 1));
                        range.Add(pos + new INT3(0, 0, -1));
                        for (int j = 0; j < range.Count; j++)
                        {
                            range[j] = m_Stage.GetTopIndex(range[j]);
                        }
                        m_RangeUI.SetRange(1, range);
                        {
                            INT3 moveHit = m_RangeUI.GetRaycastHitIndex(1);
                            if (InputtedNext())
                            {
                                // A click counts only on a candidate cell and while steps remain;
                                // e.g. with mobility 2 the second accepted click fills the plan
                                // and moves on to spell choice.
                                if (null != moveHit && m_n3TmpGlobalMove.Count < mobility && null != range.Find((INT3 obj) =>
                                {
                                    return obj == moveHit;
                                }))
                                {
                                    m_n3TmpGlobalMove.Add(moveHit);
                                    if (m_n3TmpGlobalMove.Count == mobility)
                                    {
                                        m_eState = enumGameState.SEL_SPELL;
                                    }
                                }
                            }
                            else if (InputtedPrev())
                            {
                                // Back with no steps returns to unit choice; otherwise it undoes
                                // only the last step.
                                if (m_n3TmpGlobalMove.Count == 0)
                                {
                                    m_eState = enumGameState.SEL_UNIT;
                                }
                                else if (m_n3TmpGlobalMove.Count > 0)
                                {
                                    m_n3TmpGlobalMove.RemoveAt(m_n3TmpGlobalMove.Count - 1);
                                }
                            }
                        }
                    }
                    break;
                case enumGameState.SEL_SPELL:
                    {
                        // On entry the menu is rebuilt: one button per spell in spell order,
                        // disabled when its cost exceeds current SP, then a final do-nothing
                        // button, so a button's index equals its spell index. The menu is cleared
                        // every frame outside this state, so each entry rebuilds it.
                        if (bJustChange)
                        {
                            m_ActCanvas.SetShowMode(1);
                            for (int j = 0; j < m_rSelectedUnit.GetNumSpells(); j++)
                            {
                                bool disable = m_rSelectedUnit.GetSpell(j).GetCost() > m_rSelectedUnit.GetSP();
                                m_ActCanvas.AddButton(m_rSelectedUnit.GetSpell(j).NAME, disable);
                            }
                            m_ActCanvas.AddButton("なにもしない", false);
                            m_ActCanvas.SetPosition(Input.mousePosition);

                            m_MemoCanvas.gameObject.SetActive(true);
                        }
                        // The memo panel follows the hovered button; its fourth value is 5 minus
                        // the spell's delay, e.g. a delay of 2 shows 3.
                        int mouseOver = m_ActCanvas.MouseOver();
                        Spell mouseSpell = m_rSelectedUnit.GetSpell(mouseOver);
                        m_MemoCanvas.gameObject.SetActive(mouseSpell ? true : false);
                        if (mouseSpell)
                        {
                            m_MemoCanvas.gameObject.SetActive(true);
                            m_MemoCanvas.SetText(mouseSpell.NAME, mouseSpell.MEMO, mouseSpell.GetAttack().ToString(), (5 - mouseSpell.GetDelay()).ToString(), mouseSpell.GetCost().ToString());
                        }
                        // A click at an index past the last spell can only be the do-nothing
                        // button, so it stores -1 and skips target choice.
                        int clicked = m_ActCanvas.Clicked();
                        if (clicked != -1)
                        {
                            if (clicked >= m_rSelectedUnit.GetNumSpells())
                            {
                                m_nTmpSpell = -1;
                            }
                            else
                            {
                                m_nTmpSpell = clicked;
                            }
                            {
                                if (m_nTmpSpell == -1)
                                {
                                    m_eState = enumGameState.SET_ACTION;
                                }
                                else
                                {
                                    m_eState = enumGameState.SEL_ATKPOS;
                                }
                            }
                        }
                        else if (InputtedPrev())
                        {
                            // Back also removes the last move step: with the plan full,
                            // SEL_MOVEPOS would refuse every click, so the user re-picks the final
                            // step instead.
                            m_eState = enumGameState.SEL_MOVEPOS;
                            if (m_n3TmpGlobalMove.Count > 0)
                            {
                                m_n3TmpGlobalMove.RemoveAt(m_n3TmpGlobalMove.Count - 1);
                            }
                        }
                    }
                    break;
                case enumGameState.SEL_ATKPOS:
                    // Firing cells are the spell's firing offsets added to the cell where the move
                    // ends; vertical-type spells lift each to the top surface, others keep the raw
                    // height.
                    m_ActCanvas.SetShowMode(2);
                    {
                        Vector3 screenPosition = Camera.main.WorldToScreenPoint(m_rSelectedUnit.GetPosition() + new Vector3(0, 1, 0));
                        m_ActCanvas.SetPosition(screenPosition);
                    }
                    {

                        INT3 pos = new INT3();
                        if (m_n3TmpGlobalMove.Count == 0)
                        {
                            pos = m_rSelectedUnit.GetIndex();
                        }
                        else
                        {
                            pos = m_n3TmpGlobalMove[m_n3TmpGlobalMove.Count - 1];
                        }
                        Spell useSpell = m_rSelectedUnit.GetSpell(m_nTmpSpell);
                        List<INT3> range = new List<INT3>(useSpell.GetFiringRange());
                        for (int idx = 0; idx < range.Count; idx++)
                        {
                            range[idx] += pos;
                            if (useSpell.IsVerticalType())
                            {
                                range[idx] = m_Stage.GetTopIndex(range[idx]);
                            }
                        }
                        m_RangeUI.SetRange(2, range);
                        {
                            // Hovering a firing cell previews in slot 3 the cells
                            // OffsetAttackRange would hit from the move's end cell; a click stores
                            // that cell as the target.
                            INT3 attackHit = m_RangeUI.GetRaycastHitIndex(2);
                            if (null != attackHit)
                            {
                                List<INT3> atkRange = OffsetAttackRange(m_rSelectedUnit, useSpell, pos, attackHit);
                                m_RangeUI.SetRange(3, atkRange);
                            }
                            else
                            {
                                m_RangeUI.SetRange(3, new List<INT3>());
                            }
                            if (InputtedNext() && null != attackHit)
                            {
                                m_n3TmpAtk = attackHit;
                                m_eState = enumGameState.SET_ACTION;
                            }
                            else if (InputtedPrev())
                            {
                                m_eState = enumGameState.SEL_SPELL;
                            }
                        }
                    }
                    break;
                case enumGameState.SET_ACTION:
                    {
                        // Only units of the local player's team receive the plan; the move list is
                        // copied because m_n3TmpGlobalMove is cleared right after, and GetUnitNo
                        // then GetUnit leads back to the selected unit itself.
                        if (m_rSelectedUnit.GetTeam() == Global.nPlayerNo)
                        {
                            TActData act = new TActData();
                            act.index = GetUnitNo(m_rSelectedUnit);
                            act.move = new List<INT3>(m_n3TmpGlobalMove);
                            act.spell = m_nTmpSpell;
                            act.attack = m_n3TmpAtk;

                            GetUnit(act.index).SetActData(act.move, act.spell, act.attack);
                        }
                        m_n3TmpGlobalMove.Clear();
                        // Returns to unit choice so several units can be planned, or replanned,
                        // before ready is pressed.
                        m_eState = enumGameState.SEL_UNIT;
                    }
                    break;
                case enumGameState.COMMUNICATE:
                    {
                        // In single play the AI plans the other team at once and resolution starts
                        // on the next frame.
                        if (Global.ePlayMode == enumPlayMode.SINGLE)
                        {
                            AI();
                            m_eState = enumGameState.RUN;
                        }
                        else if (Global.ePlayMode == enumPlayMode.NETWORK)
                        {
                            // In network play the plans are resent each time the one-second key
                            // fires, until both sides confirm. Each own unit becomes one CSV line
                            // of 15 integers: unit number, step count, spell index, target x y z,
                            // then three move cells.
                            if (m_Timer.Check("send_act_data", 1))
                            {
                                List<Unit> myUnits = new List<Unit>();
                                m_UnitList.ForEach((Unit unit) =>
                                {
                                    if (unit.GetTeam() == Global.nPlayerNo)
                                    {
                                        myUnits.Add(unit);
                                    }
                                });
                                string csv = string.Empty;
                                myUnits.ForEach((Unit unit) =>
                                {
                                    // Move cells past the third are not carried; missing ones are
                                    // filled with the unit's current cell, which RecvActData skips
                                    // because it reads only as many cells as the step count.
                                    List<INT3> moves = unit.GetGlobalMoveList();
                                    INT3 srcMove = new INT3(unit.GetIndex());
                                    if (moves.Count > 0)
                                    {
                                        srcMove = moves[0];
                                    }
                                    INT3 srcMove2 = new INT3(unit.GetIndex());
                                    if (moves.Count > 1)
                                    {
                                        srcMove2 = moves[1];
                                    }
                                    INT3 srcMove3 = new INT3(unit.GetIndex());
                                    if (moves.Count > 2)
                                    {
                                        srcMove3 = moves[2];
                                    }
                                    INT3 atk;
                                    // With a move planned, the target is rebuilt from the last
                                    // move cell plus the unit's local attack offset; without one
                                    // the stored global target is sent.
                                    if (moves.Count > 0)
                                    {
                                        atk = moves[moves.Count - 1] + unit.GetLocalAttackIndex();
                                    }
                                    else
                                    {
                                        atk = unit.GetGlobalAttackIndex();
                                    }
                                    // The unit number is the unit's position in m_UnitList, which
                                    // RecvActData looks up with GetUnit on the peer.
                                    csv += m_UnitList.FindIndex((Unit obj) =>
                                    {
                                        return obj == unit;
                                    });
                                    csv += ",";
                                    csv += moves.Count;
                                    csv += ",";
                                    csv += unit.GetUseSpellIndex();
                                    csv += ",";
                                    csv += atk.x;
                                    csv += ",";
                                    csv += atk.y;
                                    csv += ",";
                                    csv += atk.z;
                                    csv += ",";
                                    csv += srcMove.x;
                                    csv += ",";
                                    csv += srcMove.y;
                                    csv += ",";
                                    csv += srcMove.z;
                                    csv += ",";
                                    csv += srcMove2.x;
                                    csv += ",";
                                    csv += srcMove2.y;
                                    csv += ",";
                                    csv += srcMove2.z;
                                    csv += ",";
                                    csv += srcMove3.x;
                                    csv += ",";
                                    csv += srcMove3.y;
                                    csv += ",";
                                    csv += srcMove3.z;
                                    csv += System.Environment.NewLine;
                                });
                                // The RPC is sent only while a network peer type is set; the peer
                                // handles it in RecvActData.
                                if (Network.peerType != NetworkPeerType.Disconnected)
                                {
                                    networkView.RPC("RecvActData", RPCMode.Others, m_nTurn, myUnits.Count, csv);
                                }
                            }
                            // Resolution starts only when this side holds the peer's plans for
                            // this turn and the peer reports, through RecvOtherState, that it
                            // holds ours for the same turn.
                            if (m_nReceivedTurn == m_nTurn && m_nOtherReceivedTurn == m_nTurn)
                            {
                                m_eState = enumGameState.RUN;
                            }
                        }
                    }
                    break;
                case enumGameState.RUN:
                    {
                        // On entry every unit's arrow is hidden and the run sub-state reset; Run
                        // then advances every frame and switches to JUDGE itself when it reaches
                        // END.
                        if (bJustChange)
                        {
                            for (int i = 0; i < m_UnitList.Count; i++)
                            {
                                m_UnitList[i].HideArrowUI();
                            }
                            m_eRunState = enumRunState.INIT;
                        }
                        Run();
                    }
                    break;
                case enumGameState.JUDGE:
                    {
                        // Counts units per side; the match ends only when one side has none. Both
                        // empty is a draw, otherwise the side with units left wins, e.g. 2 own and
                        // 0 others is a win.
                        if (Global.eGameMode == enumGameMode.RANDOM || Global.eGameMode == enumGameMode.NORMAL)
                        {
                            int numOwn = 0, numOther = 0;
                            m_UnitList.ForEach((Unit unit) =>
                            {
                                if (unit.GetTeam() == Global.nPlayerNo)
                                {
                                    numOwn++;
                                }
                                else
                                {
                                    numOther++;
                                }
                            });
                            if (numOwn == 0 || numOther == 0)
                            {
                                if (numOwn == numOther)
                                {
                                    SetResult(Result.DRAW);
                                }
                                else if (numOwn > numOther)
                                {
                                    SetResult(Result.WIN);
                                }
                                else if (numOther > numOwn)
                                {
                                    SetResult(Result.LOSE);
                                }
                            }
                        }
                        else if (Global.eGameMode == enumGameMode.KING)
                        {
                            // Ends when a king is gone: both gone is a draw, only the other king
                            // gone a win, only ours gone a loss.
                            Unit myKing = m_UnitList.Find((Unit unit) =>
                            {
                                return unit.GetTeam() == Global.nPlayerNo && unit.GetSpecialState("King");
                            });
                            Unit otherKing = m_UnitList.Find((Unit unit) =>
                            {
                                return unit.GetTeam() != Global.nPlayerNo && unit.GetSpecialState("King");
                            });

                            if (!myKing && !otherKing)
                            {
                                SetResult(Result.DRAW);
                            }
                            else if (!otherKing)
                            {
                                SetResult(Result.WIN);
                            }
                            else if (!myKing)
                            {
                                SetResult(Result.LOSE);
                            }
                        }
                        else if (Global.eGameMode == enumGameMode.GOAL)
                        {
                            // クリア判定
                            for (int i = 0; i < m_Stage.GetNumEvents(); i++)
                            {
                                // Any unit, of either team, standing exactly on a Goal event's
                                // cell clears the stage.
                                StageObject ev = m_Stage.GetEvent(i);
                                if (ev.name == "Goal")
                                {
                                    Unit unit = m_UnitList.Find((Unit u) =>
                                    {
                                        return u.GetIndex() == ev.GetIndex();
                                    });
                                    // ゴールにいる場合はクリア
                                    if (null != unit)
                                    {
                                        SetResult(Result.CLEAR);
                                    }
                                }
                            }
                        }
                        // With a result the scene waits for the result screen; otherwise the loop
                        // returns to INIT for the next turn.
                        if (m_eResult != Result.NONE)
                        {
                            m_eState = enumGameState.SCENE_WAIT;
                        }
                        else {
                            m_eState = enumGameState.INIT;
                        }
                    }
                    break;
                case enumGameState.SCENE_WAIT:
                    {
                        // The outcome label, quest flags and network statistics are all updated
                        // inside the branch that opens the result panel.
                        if (m_GameCanvas.ClosedResult())
                        {
                            string strResult = string.Empty;
                            switch (m_eResult)
                            {
                                case Result.WIN:
                                    strResult = "勝利";
                                    break;
                                case Result.LOSE:
                                    strResult = "敗北";
                                    break;
                                case Result.DRAW:
                                    strResult = "引き分け";
                                    break;
                                case Result.CLEAR:
                                    strResult = "クリア";
                                    break;
                            }

                            if (Global.ePlayMode == enumPlayMode.SINGLE)
                            {
                                // A win or clear in single play marks every quest whose scene
                                // matches this stage as cleared; the panel shows no units and 0
                                // points.
                                if (m_eResult == Result.WIN || m_eResult == Result.CLEAR)
                                {
                                    foreach (GameSettings.Quest quest in GameSettings.m_Quests)
                                    {
                                        if (quest.scene == m_Stage.GetSceneName())
                                        {
                                            quest.cleared = true;
                                        }
                                    }
                                }
                                m_GameCanvas.OpenResult("クエスト結果", strResult, new List<string>(), 0);
                            }
                            else
                            {
                                // Every network game counts toward the total; a win adds
                                // m_nPointWhenWin, a loss m_nPointWhenLose, and a draw changes no
                                // points.
                                int point = 0;
                                GameSettings.nTotalGame++;
                                if (m_eResult == Result.WIN)
                                {
                                    point = m_nPointWhenWin;
                                    GameSettings.nTotalWin++;
                                }
                                if (m_eResult == Result.LOSE)
                                {
                                    point = m_nPointWhenLose;
                                    GameSettings.nTotalLose++;
                                }
                                if (m_eResult == Result.DRAW)
                                {
                                    GameSettings.nTotalDraw++;
                                }
                                m_ExamineesKey.ForEach((string key) =>
                                {
                                    // Each recorded unit key updates its statistics; it counts as
                                    // dead when no unit of the local team has a name containing
                                    // the key. Points stay within 0 to 999, e.g. 1 point with a -3
                                    // loss becomes 0.
                                    GameSettings.UnitData unitData = GameSettings.m_UnitData.Find((GameSettings.UnitData obj) =>
                                    {
                                        return obj.key == key;
                                    });
                                    bool bDead = null == m_UnitList.Find((Unit unit) =>
                                    {
                                        return unit.GetTeam() == Global.nPlayerNo && unit.name.Contains(key);
                                    });
                                    if (bDead)
                                    {
                                        Debug.LogError(key + "is dead");
                                    }
                                    if (unitData != null)
                                    {
                                        unitData.join++;
                                        if (m_eResult == Result.WIN)
                                        {
                                            unitData.win++;
                                        }
                                        if (m_eResult == Result.LOSE)
                                        {
                                            unitData.lose++;
                                        }
                                        if (m_eResult == Result.DRAW)
                                        {
                                            unitData.draw++;
                                        }
                                        if (bDead)
                                        {
                                            unitData.dead++;
                                        }
                                        unitData.point = Mathf.Clamp(unitData.point + point, 0, 999);
                                    }
                                });

                                m_GameCanvas.OpenResult("ネットワーク対戦結果", strResult, m_ExamineesKey, point);
                            }
                        }
                        // Single play goes to Title; network play goes to Select while still
                        // connected, else Title. The disconnect penalty is reset and saved first,
                        // as the match has finished.
                        if (m_GameCanvas.ClickedBack())
                        {
                            string nextSceneName = string.Empty;
                            if (Global.ePlayMode == enumPlayMode.SINGLE)
                            {
                                nextSceneName = "Title";
                            }
                            else
                            {
                                nextSceneName = "Select";
                                if (!Singleton<NetworkMgr>.Instance.IsConnected())
                                {
                                    nextSceneName = "Title";
                                }
                            }

                            GameSettings.nDisconnectPenalty = 0;
                            GameSettings.Save();
                            Singleton<SceneMgr>.Instance.ChangeScene(nextSceneName, string.Empty);
                        }
                    }
                    break;
            }

            // キャンバスの制御
            if (m_eState != enumGameState.SEL_SPELL)
            {
                // Canvas cleanup after the switch: the action buttons are cleared outside
                // SEL_SPELL and each range slot is emptied when its state is not active, so no
                // highlight outlives its state.
                m_ActCanvas.Clear();
            }
            if (m_eState != enumGameState.SEL_MOVEPOS)
            {
                m_RangeUI.SetRange(1, new List<INT3>());
            }
            if (m_eState != enumGameState.SEL_ATKPOS)
            {
                m_RangeUI.SetRange(2, new List<INT3>());
                m_RangeUI.SetRange(3, new List<INT3>());
            }
            {
                // Ready is refused during move, spell or target choice with a yellow chat warning,
                // since that unit's plan is not stored yet; otherwise planning ends and the button
                // stays disabled until the next INIT.
                if (m_GameCanvas.ClickedReady())
                {
                    if (m_eState == enumGameState.SEL_MOVEPOS ||
                        m_eState == enumGameState.SEL_SPELL ||
                        m_eState == enumGameState.SEL_ATKPOS)
                    {
                        Singleton<ChatLog>.Instance.Add("キャラクターの行動を確定させてください。", Color.yellow);
                    }
                    else
                    {
                        m_eState = enumGameState.COMMUNICATE;
                        m_GameCanvas.SetReadyButtonInteractable(false);
                    }
                }
                Unit onMouseUnit = null;
                if (null != m_rHit)
                {
                    onMouseUnit = GetUnit(m_rHit);
                }
                m_UnitList.ForEach((Unit unit) =>
                {
                    // Property mode per unit: -1 for an enemy in Camouflage (checked first so
                    // hovering does not reveal it), 2 for the hovered unit unless it is the
                    // selected one, 1 for own units with a plan during planning, else 0.
                    bool bPlanning = (m_eState == enumGameState.SEL_UNIT) || (m_eState == enumGameState.SEL_MOVEPOS) || (m_eState == enumGameState.SEL_SPELL) || (m_eState == enumGameState.SEL_ATKPOS) || (m_eState == enumGameState.SET_ACTION) || (m_eState == enumGameState.COMMUNICATE);
                    if (unit.GetSpecialState("Camouflage") && unit.GetTeam() != Global.nPlayerNo)
                    {
                        unit.SetPropertyMode(-1);
                    }
                    else if (unit == onMouseUnit && unit != m_rSelectedUnit)
                    {
                        unit.SetPropertyMode(2);
                    }
                    else if (bPlanning && unit.IsReadyToRun() && unit.GetTeam() == Global.nPlayerNo)
                    {
                        unit.SetPropertyMode(1);
                    }
                    else
                    {
                        unit.SetPropertyMode(0);
                    }
                });
            }

            if (m_eState != enumGameState.SEL_MOVEPOS && m_eState != enumGameState.SEL_SPELL && m_eState != enumGameState.SEL_ATKPOS)
            {
                // The action menu is hidden outside the three choice states, and the memo panel
                // outside spell choice.
                m_ActCanvas.SetShowMode(-1);
            }
            if (m_eState != enumGameState.SEL_SPELL)
            {
                m_MemoCanvas.gameObject.SetActive(false);
            }

            // Antialiasing enable切り替え
            MonoBehaviour effectAA = Camera.main.GetComponent("AntialiasingAsPostEffect") as MonoBehaviour;
            // Post effects on the main camera are found by component name and follow the settings
            // every frame; a missing component is ignored.
            if (effectAA)
            {
                effectAA.enabled = GameSettings.bAAEnable;
            }

            // Vignette enable切り替え
            MonoBehaviour effectVig = Camera.main.GetComponent("Vignetting") as MonoBehaviour;
            if (effectVig)
            {
                effectVig.enabled = GameSettings.bVignettingEnable;
            }

            if (Global.ePlayMode == enumPlayMode.NETWORK)
            {
                // Every half second this side's state and received turn go to the peer, which
                // stores them in RecvOtherState.
                if (m_Timer.Check("send_game_state", 0.5f))
                {
                    if (Network.peerType != NetworkPeerType.Disconnected)
                    {
                        networkView.RPC("RecvOtherState", RPCMode.Others, (int)m_eState, m_nReceivedTurn);
                    }
                }
                // When the server has no client left, or the manager reports the link down, the
                // game ends: a loss if more than Constants.fAwayTime has passed since resolution
                // last ran and this side is not in COMMUNICATE, otherwise a win.
                if ((Network.isServer && Network.connections.Length == 0) || !Singleton<NetworkMgr>.Instance.IsConnected())
                {
                    if (m_fAwayTimer > Constants.fAwayTime && m_eState != enumGameState.COMMUNICATE)
                    {
                        SetResult(Result.LOSE);
                    }
                    else
                    {
                        SetResult(Result.WIN);
                    }
                }
            }

            // In single play the leave button returns to Title and no warning text is shown.
            if (Global.ePlayMode == enumPlayMode.SINGLE)
            {
                if (m_GameCanvas.ClickedLeave())
                {
                    Singleton<SceneMgr>.Instance.ChangeScene("Title", string.Empty);
                }
                m_GameCanvas.SetLeaveMessage(string.Empty);
            }
            else
            {
                // Past fAwayTime since resolution last ran, with the peer not yet in COMMUNICATE,
                // leaving counts as a win: the server closes the client's connection, a client
                // disconnects. Otherwise leaving counts as a loss.
                if (m_fAwayTimer > Constants.fAwayTime && m_eOtherState != enumGameState.COMMUNICATE)
                {
                    if (Network.isServer)
                    {
                        m_GameCanvas.SetLeaveMessage("相手プレイヤーが退席状態です。退席した場合このゲームは勝利となり、相手は部屋から追放されます。");
                        if (m_GameCanvas.ClickedLeave())
                        {
                            SetResult(Result.WIN);
                            if (Network.connections.Length > 0)
                            {
                                Network.CloseConnection(Network.connections[0], true);
                            }
                        }
                    }
                    if (Network.isClient)
                    {
                        m_GameCanvas.SetLeaveMessage("相手プレイヤーが退席状態です。退席した場合このゲームは勝利となり、部屋から退室します。");
                        if (m_GameCanvas.ClickedLeave())
                        {
                            SetResult(Result.WIN);
                            Singleton<NetworkMgr>.Instance.Disconnect();
                        }
                    }
                }
                else
                {
                    m_GameCanvas.SetLeaveMessage("このゲームは敗北となります。");
                    if (m_GameCanvas.ClickedLeave())
                    {
                        SetResult(Result.LOSE);
                        Singleton<NetworkMgr>.Instance.Disconnect();
                    }
                }
            }
            // A result found during resolution waits until RUN ends, so the turn's animations and
            // damage finish before the result screen.
            if (m_eResult != Result.NONE && m_eState != enumGameState.RUN)
            {
                m_eState = enumGameState.SCENE_WAIT;
            }
        }

        float m_fAwayTimer;



        /// <summary>
        /// The first result wins and later calls are ignored; e.g. a loss from JUDGE followed by a
        /// disconnect win in the same frame stays a loss.
        /// </summary>
        void SetResult(Result result) {
            if (m_eResult == Result.NONE) {
                m_eResult = result;
            }
        }

        void LateUpdate()
        {
            // m_fTime runs on Utils.GetDeltaTime and the away timer on Time.deltaTime; the away
            // timer is held at 0 during RUN, so it measures time since resolution last ran.
            m_fTime += Utils.GetDeltaTime();

            m_fAwayTimer += Time.deltaTime;
            if (m_eState == enumGameState.RUN)
            {
                m_fAwayTimer = 0.0f;
            }
        }

        bool Run()
        {
            // Any change of run sub-state resets m_fTime, so each sub-state times itself from its
            // own start.
            bool bJustChange = false;
            if (m_ePreRunState != m_eRunState)
            {
                bJustChange = true;
            }
            m_ePreRunState = m_eRunState;

            if (bJustChange)
            {
                m_fTime = 0;
            }

            switch (m_eRunState)
            {
                case enumRunState.INIT:
                    {
                        // INIT is the default of both m_eRunState and m_ePreRunState, so entering
                        // it may not register as a change; this explicit reset covers that case.
                        m_fTime = 0;
                        m_nRunStep = 0;
                        m_eRunState = enumRunState.MOVE;
                        m_nAttackOrder = 0;
                    }
                    break;
                case enumRunState.MOVE:
                    {
                        // Each entry into MOVE, once per slot, restarts from move step 0, and each
                        // new step restarts the clock.
                        if (bJustChange)
                        {
                            m_nMoveStep = 0;
                        }
                        bool bMoveStepChanged = false;
                        if (m_nPreMoveStep != m_nMoveStep)
                        {
                            bMoveStepChanged = true;
                        }
                        m_nPreMoveStep = m_nMoveStep;
                        if (bJustChange || bMoveStepChanged)
                        {
                            m_fTime = 0;
                        }

                        // Movers for this slot are units whose move delay equals the slot and that
                        // have not finished moving.
                        List<Unit> moveActorList = new List<Unit>();
                        for (int i = 0; i < m_UnitList.Count; i++)
                        {
                            Unit u = m_UnitList[i];
                            if (u.IsMoved() || m_nRunStep != u.GetMoveDelay())
                            {
                                continue;
                            }
                            moveActorList.Add(u);
                        }

                        // Once per step: m_fTime is exactly 0 only on the frame the clock was
                        // reset, since LateUpdate adds time after Run.
                        if (m_fTime == 0)
                        {
                            for (int i = 0; i < moveActorList.Count; i++)
                            {
                                Unit u = moveActorList[i];
                                // Only units whose completed steps equal the current step start a
                                // new one, so each unit advances one cell per step.
                                if (u.GetMovedCount() == m_nMoveStep)
                                {
                                    if (m_nMoveStep == 0)
                                    {
                                        Debug.Log("start move : " + u.name + ", delay=" + u.GetMoveDelay());
                                    }
                                    u.StartMoveStep();
                                }
                            }

                            // ノックバック判定
                            for (int i = 0; i < moveActorList.Count; i++)
                            {
                                // Knockback keeps a unit on its cell when its next cell is more
                                // than one level up, has no chip, holds an obstacle, or is
                                // contested: another unit heads to the same cell or swaps cells
                                // with it, while that unit's own step is not a climb of more than
                                // one level.
                                Unit unit = moveActorList[i];
                                if (unit.GetNextGlobalMoveIndex().y > unit.GetIndex().y + 1)
                                {
                                    unit.SetKBFlag();
                                }
                                else if (!m_Stage.GetChip(unit.GetNextGlobalMoveIndex()))
                                {
                                    unit.SetKBFlag();
                                }
                                else if (m_Stage.IsObstacle(unit.GetNextGlobalMoveIndex()))
                                {
                                    unit.SetKBFlag();
                                }
                                else
                                {
                                    for (int cOIdx = 0; cOIdx < m_UnitList.Count; cOIdx++)
                                    {
                                        if (unit == m_UnitList[cOIdx])
                                        {
                                            continue;
                                        }
                                        INT3 n3UnitIndex = new INT3(unit.GetIndex());
                                        INT3 n3UnitNext = new INT3(unit.GetNextGlobalMoveIndex());
                                        INT3 n3COIndex = new INT3(m_UnitList[cOIdx].GetIndex());
                                        INT3 n3CONext = new INT3(m_UnitList[cOIdx].GetNextGlobalMoveIndex());
                                        if (n3UnitNext == n3CONext || (n3UnitIndex == n3CONext && n3COIndex == n3UnitNext))
                                        {
                                            if (n3CONext.y <= n3COIndex.y + 1)
                                            {
                                                unit.SetKBFlag();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Spreads knockback: a mover whose next cell holds a knocked-back
                            // unit, which stays put, is knocked back too. E.g. A steps into B's
                            // cell, B into C's, and C is blocked: B is flagged, then A. This may
                            // take several passes; flags are only set, never cleared, so the loop
                            // ends.
                            while (true)
                            {
                                bool bSettled = true;
                                for (int i = 0; i < moveActorList.Count; i++)
                                {
                                    for (int j = 0; j < m_UnitList.Count; j++)
                                    {
                                        Unit unit1 = moveActorList[i];
                                        Unit unit2 = m_UnitList[j];
                                        if (unit1 == unit2)
                                        {
                                            continue;
                                        }
                                        if (unit1.GetKBFlag() && unit2.GetKBFlag())
                                        {
                                            continue;
                                        }
                                        if (unit2.GetKBFlag() && unit2.GetIndex() == unit1.GetNextGlobalMoveIndex())
                                        {
                                            unit1.SetKBFlag();
                                            bSettled = false;
                                            continue;
                                        }
                                    }
                                }
                                if (bSettled)
                                {
                                    break;
                                }
                            }
                        }
                        // Knockback animations start 0.225 seconds into the step, from the unit's
                        // current cell.
                        if (m_fTime >= 0.25f - 0.025f)
                        {
                            for (int i = 0; i < moveActorList.Count; i++)
                            {
                                Unit unit = moveActorList[i];
                                if (unit.GetKBFlag() && !unit.IsStartedKB())
                                {
                                    unit.StartKB(unit.GetIndex());
                                }
                            }
                        }
                        // At Constants.fMoveTime the step ends for the movers still in it, traps
                        // are checked on the cells they stand on, dead units are removed, and the
                        // next step begins.
                        if (m_fTime >= Constants.fMoveTime)
                        {
                            moveActorList.ForEach((Unit unit) =>
                            {
                                if (unit.GetMovedCount() >= m_nMoveStep)
                                {
                                    unit.EndMoveStep();
                                }
                            });
                            moveActorList.ForEach((Unit unit) =>
                            {
                                if (unit.GetMovedCount() >= m_nMoveStep)
                                {
                                    CheckTrap(unit);
                                }
                            });
                            CheckDead();

                            m_nMoveStep++;
                        }

                        // When every mover has finished, or there were no movers, the slot moves
                        // on to chanting.
                        bool bAllMoved = true;
                        for (int i = 0; i < moveActorList.Count; i++)
                        {
                            if (!moveActorList[i].IsMoved())
                            {
                                bAllMoved = false;
                                break;
                            }
                        }
                        if (bAllMoved)
                        {
                            m_eRunState = enumRunState.CHANT;
                        }
                    }
                    break;
                case enumRunState.CHANT:
                    {
                        // Every unit done moving that has not chanted yet starts its chant, and
                        // ATTACK runs from the next call.
                        for (int i = 0; i < m_UnitList.Count; i++)
                        {
                            Unit unit = m_UnitList[i];
                            if (unit.IsMoved() && !unit.IsStartedChant())
                            {
                                unit.StartChant();
                            }
                        }
                        m_eRunState = enumRunState.ATTACK;
                    }
                    break;
                case enumRunState.ATTACK:
                    {
                        List<Unit> actUnits = new List<Unit>();
                        for (int i = 0; i < m_UnitList.Count; i++)
                        {
                            Unit u = m_UnitList[i];
                            Spell spell = u.GetUseSpell();
                            // Casters for this slot and group have not attacked yet, hold a spell,
                            // and have move delay plus spell delay equal to the slot.
                            if (u.IsAttacked() || !spell || m_nRunStep != u.GetMoveDelay() + spell.GetDelay())
                            {
                                continue;
                            }
                            // Group 0 takes only spells not named in m_listAttackOrder; later
                            // groups take only the spell named at their own index.
                            if (m_nAttackOrder == 0)
                            {
                                //optherには特殊効果以外を入れる
                                int nIdx = m_listAttackOrder.FindIndex((string obj) =>
                                {
                                    return obj == spell.name;
                                });
                                if (nIdx == -1)
                                {
                                    actUnits.Add(u);
                                }
                            }
                            else
                            {
                                if (spell.name == m_listAttackOrder[m_nAttackOrder])
                                {
                                    actUnits.Add(u);
                                }
                            }
                        }
                        // While any caster is still chanting, the clock is held at 0, so hit
                        // timing starts once every chant has ended.
                        bool bAllChanted = true;
                        for (int i = 0; i < actUnits.Count; i++)
                        {
                            if (!actUnits[i].IsEndChant())
                            {
                                bAllChanted = false;
                                break;
                            }
                        }
                        if (!bAllChanted)
                        {
                            m_fTime = 0;
                        }
                        else
                        {
                            // Attacks are staggered so every hit lands at the longest hit time: a
                            // spell with hit time h starts at that maximum minus h. E.g. hit times
                            // 0.4 and 1.0 start at 0.6 and 0.
                            float fMaxHitTime = 0;
                            for (int i = 0; i < actUnits.Count; i++)
                            {
                                Unit u = actUnits[i];
                                Spell spell = u.GetUseSpell();
                                fMaxHitTime = Mathf.Max(fMaxHitTime, spell.GetHitTime());
                            }
                            for (int i = 0; i < actUnits.Count; i++)
                            {
                                Unit u = actUnits[i];
                                Spell spell = u.GetUseSpell();
                                if (!u.IsStartedAttack() && m_fTime >= fMaxHitTime - spell.GetHitTime())
                                {
                                    Debug.Log("start attack : " + u.name + ", delay=" +
                                              u.GetMoveDelay() + "+" + spell.GetDelay());
                                    {
                                        List<INT3> rShotEnds = new List<INT3>();
                                        List<INT3> rHitWalls = new List<INT3>();

                                        // The range also yields shot ends and wall cells for the
                                        // attack animation. Units standing in it are gathered for
                                        // Spell_ykr2, where the first hit unit and the caster both
                                        // start StartSukima.
                                        List<INT3> range = OffsetAttackRange(u, spell, u.GetIndex(), u.GetGlobalAttackIndex(), rShotEnds, rHitWalls);
                                        List<Unit> hitUnits = new List<Unit>();
                                        u.StartAttack(range, rShotEnds, rHitWalls);
                                        m_UnitList.ForEach((Unit u2) =>
                                        {
                                            if (null != range.Find((INT3 atkIndex) =>
                                            {
                                                return atkIndex == u2.GetIndex();
                                            }))
                                            {
                                                hitUnits.Add(u2);
                                            }
                                        });

                                        switch (spell.name)
                                        {
                                            case "Spell_ykr2":
                                                if (hitUnits.Count > 0)
                                                {
                                                    hitUnits[0].StartSukima();
                                                }
                                                u.StartSukima();
                                                break;
                                        }
                                    }
                                }
                            }

                            // At the shared hit time effects resolve in passes: Kekkai from
                            // Spell_rmu2 first, so it is on before damage, then damage from every
                            // caster, then each spell's special effect, then cleanup of placed
                            // objects, then damage applied.
                            if (m_fTime >= fMaxHitTime)
                            {
                                if (actUnits.Count > 0)
                                {
                                    actUnits.ForEach((Unit unit) =>
                                    {
                                        Spell spell = unit.GetUseSpell();
                                        // Ranges are recomputed in each pass from the units'
                                        // current cells rather than reused from the animation
                                        // start.
                                        List<INT3> range = OffsetAttackRange(unit, spell, unit.GetIndex(), unit.GetGlobalAttackIndex());
                                        if (range.Count > 0)
                                        {
                                            List<Unit> rHitUnits = m_UnitList.FindAll((Unit unit2) =>
                                            {
                                                return null != range.Find((INT3 index) =>
                                                {
                                                    return index == unit2.GetIndex();
                                                });
                                            });
                                            string statusObjectName = string.Empty;
                                            switch (spell.name)
                                            {
                                                case "Spell_rmu2":
                                                    statusObjectName = "Kekkai";
                                                    break;
                                            }
                                            if (statusObjectName != string.Empty)
                                            {
                                                rHitUnits.ForEach((Unit obj) =>
                                                {
                                                    obj.SetSpecialState(statusObjectName);
                                                });
                                            }
                                        }
                                    });

                                    actUnits.ForEach((Unit unit) =>
                                    {
                                        Spell spell = unit.GetUseSpell();
                                        List<INT3> range = OffsetAttackRange(unit, spell, unit.GetIndex(), unit.GetGlobalAttackIndex());
                                        // Attack only queues damage through AddDamage and clears
                                        // objects in range; hit points change in ApplyDamage at
                                        // the end of this group.
                                        Attack(range, unit.GetUseSpell().GetAttack(), unit.GetIndex());
                                    });

                                    List<StageObject> addedObject = new List<StageObject>();
                                    actUnits.ForEach((Unit unit) =>
                                    {
                                        Spell spell = unit.GetUseSpell();
                                        List<INT3> range = OffsetAttackRange(unit, spell, unit.GetIndex(), unit.GetGlobalAttackIndex());
                                        bool bFailed = false;
                                        if (range.Count > 0)
                                        {
                                            // atkIndex, the first cell of the range, is the cell
                                            // used for summoning, placing and swapping below.
                                            INT3 atkIndex = range[0];

                                            List<Unit> rHitUnits = m_UnitList.FindAll((Unit unit2) =>
                                            {
                                                return null != range.Find((INT3 index) =>
                                                {
                                                    return index == unit2.GetIndex();
                                                });
                                            });
                                            bool bOverlapped = false;
                                            bool bCrossed = false;
                                            // bOverlapped: another caster's first cell equals this
                                            // one's; bCrossed: this caster's first cell is the
                                            // other's cell while the other's first cell is this
                                            // caster's. Both ranges here are built with this
                                            // unit's spell.
                                            actUnits.ForEach((Unit u2) =>
                                            {
                                                List<INT3> u2Range = OffsetAttackRange(u2, spell, u2.GetIndex(), u2.GetGlobalAttackIndex());
                                                if (u2Range.Count > 0 && unit != u2)
                                                {
                                                    //attackerが被っている
                                                    if (atkIndex == u2Range[0])
                                                    {
                                                        bOverlapped = true;
                                                    }
                                                    if (atkIndex == u2.GetIndex() && u2Range[0] == unit.GetIndex())
                                                    {
                                                        bCrossed = true;
                                                    }
                                                }
                                            });
                                            // bGetChance is true when at least one unit, of either
                                            // team, stands in the range.
                                            bool bGetChance = rHitUnits.Count > 0;
                                            string putObjectName = string.Empty;
                                            string statusObjectName = string.Empty;
                                            switch (spell.name)
                                            {
                                                case "Spell_alc1":
                                                    // Summons a Unit_sha for the caster's team on the
                                                    // target, failing if a unit is hit, the target is
                                                    // not the top surface, holds an obstacle, or another
                                                    // caster's first cell is the same; the new unit is
                                                    // appended to m_UnitList and trap-checked at once.
                                                    if (bGetChance || atkIndex != m_Stage.GetTopIndex(atkIndex) || m_Stage.IsObstacle(atkIndex) || bOverlapped)
                                                    {
                                                        bFailed = true;
                                                    }
                                                    else
                                                    {
                                                        Unit spawn = AddUnit("Dorratec/Unit/Unit_sha", unit.GetTeam());
                                                        spawn.SetIndex(atkIndex);
                                                        spawn.SetPosition(Utils.IndexToGroundPosition(spawn.GetIndex()));
                                                        spawn.SetRotation(unit.transform.rotation);
                                                        CheckTrap(spawn);
                                                    }
                                                    break;
                                                case "Spell_chl2":
                                                    // Freeze goes to the units in range, and only when
                                                    // at least one is hit.
                                                    if (bGetChance)
                                                    {
                                                        statusObjectName = "Freeze";
                                                    }
                                                    break;
                                                case "Spell_ntr1":
                                                    // A Mine is placed only on an empty, top-surface
                                                    // target without an obstacle; otherwise the spell
                                                    // fails.
                                                    if (bGetChance || atkIndex != m_Stage.GetTopIndex(atkIndex) || m_Stage.IsObstacle(atkIndex))
                                                    {
                                                        bFailed = true;
                                                    }
                                                    else
                                                    {
                                                        putObjectName = "Mine";
                                                    }
                                                    break;
                                                case "Spell_ntr2":
                                                    // Camouflage goes to every unit in range; Update
                                                    // then hides camouflaged enemies of the local
                                                    // player.
                                                    statusObjectName = "Camouflage";
                                                    break;
                                                case "Spell_rml1":
                                                    // かちわり
                                                    {
                                                        // When the spell hits anyone, the caster also runs
                                                        // Attack with -10 on its own cell.
                                                        if (bGetChance)
                                                        {
                                                            List<INT3> indexes = new List<INT3>();
                                                            indexes.Add(unit.GetIndex());
                                                            Attack(indexes, -10, unit.GetIndex());
                                                        }
                                                    }
                                                    break;
                                                // Seal goes to every unit in range.
                                                case "Spell_rmu1":
                                                    // にどくわえさせない
                                                    statusObjectName = "Seal";
                                                    break;
                                                case "Spell_sha1":
                                                    {
                                                        // The caster is removed from m_UnitList and
                                                        // destroyed.
                                                        DeleteUnit(unit);
                                                    }
                                                    break;
                                                // TheWorld goes to the units in range, and then
                                                // every unit, hit ones included, gets Stop.
                                                case "Spell_sky1":
                                                    // ザワールド
                                                    statusObjectName = "TheWorld";
                                                    break;
                                                case "Spell_ten2":
                                                    {
                                                        // Places a Rock on each range cell that has a top
                                                        // chip.
                                                        putObjectName = "Rock";
                                                    }
                                                    break;
                                                case "Spell_yam0":
                                                    // Fever goes to every unit in range.
                                                    statusObjectName = "Fever";
                                                    break;
                                                case "Spell_yam1":
                                                    // ポイゾン
                                                    {
                                                        // Units in range get Web directly; with nobody hit,
                                                        // a Web object is placed if the target is the top
                                                        // surface, otherwise the spell fails.
                                                        if (bGetChance)
                                                        {
                                                            statusObjectName = "Web";
                                                        }
                                                        else
                                                        {
                                                            if (atkIndex != m_Stage.GetTopIndex(atkIndex))
                                                            {
                                                                bFailed = true;
                                                            }
                                                            else
                                                            {
                                                                putObjectName = "Web";
                                                            }
                                                        }
                                                    }
                                                    break;
                                                case "Spell_ykr2":
                                                    {
                                                        // おもいきり
                                                        List<StageObject> objs = m_Stage.GetObjects(atkIndex);
                                                        // Fails on a cell with no chip or holding an
                                                        // obstacle. Otherwise, unless two casters target
                                                        // each other's cells, the caster moves to the target
                                                        // and the first hit unit, if any, moves to the
                                                        // caster's old cell; both are trap-checked after the
                                                        // move.
                                                        bool bContainsObs = null != objs.Find((StageObject obj) =>
                                                        {
                                                            return obj.IS_OBSTACLE;
                                                        });
                                                        if (null == m_Stage.GetChip(atkIndex) || bContainsObs)
                                                        {
                                                            bFailed = true;
                                                        }
                                                        else
                                                        {
                                                            if (!bCrossed)
                                                            {
                                                                if (bGetChance)
                                                                {
                                                                    rHitUnits[0].SetIndex(unit.GetIndex());
                                                                    rHitUnits[0].SetPosition(Utils.IndexToGroundPosition(unit.GetIndex()));
                                                                    CheckTrap(rHitUnits[0]);
                                                                }
                                                                unit.SetIndex(atkIndex);
                                                                unit.SetPosition(Utils.IndexToGroundPosition(unit.GetIndex()));
                                                                CheckTrap(unit);
                                                            }
                                                        }
                                                    }
                                                    break;
                                            }

                                            if (statusObjectName != string.Empty)
                                            {
                                                rHitUnits.ForEach((Unit obj) =>
                                                {
                                                    obj.SetSpecialState(statusObjectName);
                                                });
                                                // TheWorld also stops every unit on the field, the
                                                // caster's team included.
                                                if (statusObjectName == "TheWorld")
                                                {
                                                    m_UnitList.ForEach((Unit stopUnit) =>
                                                    {
                                                        stopUnit.SetSpecialState("Stop");
                                                    });
                                                }
                                            }
                                            if (putObjectName != string.Empty)
                                            {
                                                // One object per range cell that has a top chip,
                                                // added to stage layer 1 and facing away from the
                                                // caster in the ground plane; mines placed by a team
                                                // other than the local player's are hidden from
                                                // view.
                                                range.ForEach((INT3 pos) =>
                                                {
                                                    if (null != m_Stage.GetTopChip(pos))
                                                    {
                                                        GameObject obj = Utils.InstantiateGameObject("Dorratec/Stage/Object/" + putObjectName);
                                                        obj.name = Utils.DeleteCloneString(obj.name);
                                                        Vector3 direction = (pos - unit.GetIndex()).ToVector();
                                                        direction.y = 0;
                                                        direction.Normalize();
                                                        StageObject o = m_Stage.Add(1, obj, pos, Quaternion.LookRotation(direction));
                                                        if (putObjectName == "Mine" && unit.GetTeam() != Global.nPlayerNo)
                                                        {
                                                            Utils.SetRenderEnable(obj.transform, false);
                                                        }
                                                        addedObject.Add(o);
                                                    }
                                                });
                                            }
                                        }
                                        if (bFailed)
                                        {
                                            // A failed effect shows FAILED above the caster;
                                            // damage from the same spell is already queued.
                                            Singleton<DamageUI>.Instance.Add("FAILED", unit.GetPosition() + new Vector3(0, 1, 0), Color.white);
                                        }
                                    });

                                    {
                                        // New objects on a unit's cell, or sharing a cell with
                                        // another new object, are removed; with two new objects on
                                        // one cell each finds the other, so that cell is queued
                                        // for deletion by both.
                                        List<INT3> removedObj = new List<INT3>();
                                        for (int j = 0; j < addedObject.Count; j++)
                                        {
                                            StageObject obj1 = addedObject[j];
                                            if (null != m_UnitList.Find((Unit unit) =>
                                            {
                                                return obj1.GetIndex() == unit.GetIndex();
                                            }))
                                            {
                                                removedObj.Add(obj1.GetIndex());
                                            }
                                            else if (null != addedObject.Find((StageObject obj2) =>
                                            {
                                                return obj1 != obj2 && obj1.GetIndex() == obj2.GetIndex();
                                            }))
                                            {
                                                removedObj.Add(obj1.GetIndex());
                                            }
                                        }
                                        removedObj.ForEach((INT3 index) =>
                                        {
                                            m_Stage.Delete(1, index, Vector3.zero);
                                        });

                                    }
                                    // Ending the group: casters finish their attacks, queued
                                    // damage is applied to every unit, and PRE_ATTACK gives the
                                    // hits time to play out.
                                    actUnits.ForEach((Unit unit) =>
                                    {
                                        unit.EndAttack();
                                    });
                                    m_UnitList.ForEach((Unit unit) =>
                                    {
                                        unit.ApplyDamage();
                                    });
                                    m_eRunState = enumRunState.PRE_ATTACK;
                                }
                                else
                                {
                                    // With no casters in this group: when every unit has moved and
                                    // attacked, resolution ends; otherwise the next group runs, or
                                    // after the last group the next slot starts with MOVE.
                                    bool bAllActed = true;
                                    for (int i = 0; i < m_UnitList.Count; i++)
                                    {
                                        if (!m_UnitList[i].IsMoved() || !m_UnitList[i].IsAttacked())
                                        {
                                            bAllActed = false;
                                            break;
                                        }
                                    }
                                    if (bAllActed)
                                    {
                                        m_eRunState = enumRunState.END;
                                    }
                                    else
                                    {
                                        if (m_nAttackOrder < m_listAttackOrder.Count - 1)
                                        {
                                            m_eRunState = enumRunState.ATTACK;
                                            m_nAttackOrder++;
                                            m_fTime = 0;
                                        }
                                        else
                                        {
                                            m_eRunState = enumRunState.MOVE;
                                            m_nAttackOrder = 0;
                                            m_nRunStep++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                case enumRunState.PRE_ATTACK:
                    {
                        // Waits 1.1 seconds for hit effects, removes the dead, then moves to the
                        // next group or, after the last, to the next slot's MOVE.
                        if (m_fTime >= 1.1f)
                        {
                            CheckDead();

                            if (m_nAttackOrder < m_listAttackOrder.Count - 1)
                            {
                                m_eRunState = enumRunState.ATTACK;
                                m_nAttackOrder++;
                                m_fTime = 0;
                            }
                            else
                            {
                                m_eRunState = enumRunState.MOVE;
                                m_nAttackOrder = 0;
                                m_nRunStep++;
                            }
                        }
                    }
                    break;
                case enumRunState.END:
                    {
                        // Special states count down, remaining queued damage is applied, the dead
                        // are removed, and judging follows.
                        m_UnitList.ForEach((Unit unit) =>
                        {
                            unit.ReduceSpecialState();
                        });
                        m_UnitList.ForEach((Unit unit) =>
                        {
                            unit.ApplyDamage();
                        });
                        CheckDead();
                        m_eState = enumGameState.JUDGE;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Plans every unit not on the local player's team using a grid of stage columns marked
        /// with predicted occupants and predicted damage. Units are planned one after another, and
        /// a later unit reads the new plans of units planned before it.
        /// </summary>
        public void AI()
        {
            // 計算用マップの作成
            List<CGroundData> map = new List<CGroundData>();
            // The grid holds one entry per distinct top cell, and obstacle cells are then dropped;
            // all lookups match by x and z only.
            for (int i = 0; i < m_Stage.GetNumChips(); i++)
            {
                INT3 index = m_Stage.GetChip(i).GetIndex();
                INT3 topIndex = m_Stage.GetTopIndex(index);
                int nIdx = map.FindIndex((CGroundData data) =>
                {
                    return data.pos == topIndex;
                });
                if (nIdx == -1)
                {
                    CGroundData data = new CGroundData();
                    data.pos = topIndex;
                    data.unit = -1;
                    data.damage = 0;
                    map.Add(data);
                }
            }
            // マップから移動できないところを除外
            for (int i = map.Count - 1; i >= 0; i--)
            {
                if (m_Stage.IsObstacle(map[i].pos))
                {
                    map.RemoveAt(i);
                }
            }

            // 各ユニットの動き
            for (int unit1Idx = 0; unit1Idx < m_UnitList.Count; unit1Idx++)
            {
                // Occupancy marks are cleared and rebuilt for each unit being planned.
                if (GetUnit(unit1Idx).GetTeam() == Global.nPlayerNo)
                {
                    continue;
                }
                map.ForEach((CGroundData data) =>
                {
                    data.unit = -1;
                });
                Unit unit1 = GetUnit(unit1Idx);
                Unit nearUnit = null;
                float fNearDist = float.MaxValue;
                // 全敵ユニットについて
                for (int unit2Idx = 0; unit2Idx < m_UnitList.Count; unit2Idx++)
                {
                    // unit1と同じならcontinue
                    if (unit1Idx == unit2Idx)
                    {
                        continue;
                    }
                    Unit unit2 = GetUnit(unit2Idx);
                    // unit2の移動予想位置
                    INT3 movePos = unit2.GetIndex();
                    // Another unit is expected at its planned end cell when it moves no later than
                    // this one (its move delay at most this unit's), otherwise at its current
                    // cell.
                    if (unit1.GetMoveDelay() >= unit2.GetMoveDelay())
                    {
                        List<INT3> moveList = unit2.GetGlobalMoveList();
                        if (moveList.Count > 0)
                        {
                            movePos = moveList[moveList.Count - 1];
                        }
                    }
                    // それを計算用マップ上におとす
                    CGroundData movePosData = map.Find((CGroundData data) =>
                    {
                        return movePos.x == data.pos.x && movePos.z == data.pos.z;
                    });
                    // The expected cell is marked with that unit's team, or with this unit's team
                    // when it holds Kekkai, so shielded units are not attack targets; any marked
                    // cell blocks routes.
                    if (null != movePosData)
                    {
                        if (unit2.GetSpecialState("Kekkai"))
                        {
                            movePosData.unit = unit1.GetTeam();
                        }
                        else
                        {
                            movePosData.unit = unit2.GetTeam();
                        }
                    }

                    // unit2の使用スペル獲得
                    Spell unit2Spell = unit2.GetUseSpell();
                    // 攻撃可能か
                    if (null != unit2Spell && unit2Spell.GetCost() <= unit2.GetSP())
                    {
                        // If the other unit can afford its planned spell, the spell's attack is
                        // added to every grid column it would hit from the expected cell,
                        // whichever team cast it.
                        INT3 attackPos = movePos + unit2.GetLocalAttackIndex();
                        List<INT3> atkRange = OffsetAttackRange(unit2, unit2Spell, movePos, attackPos);
                        atkRange.ForEach((INT3 r) =>
                        {
                            // その攻撃範囲を計算用マップ上におとす。
                            CGroundData atkData = map.Find((CGroundData data) =>
                            {
                                return r.x == data.pos.x && r.z == data.pos.z;
                            });
                            if (null != atkData)
                            {
                                atkData.damage += unit2Spell.GetAttack();
                            }
                        });
                    }
                    if (unit1.GetTeam() != unit2.GetTeam())
                    {
                        // The nearest unit of the other team is picked by squared distance from
                        // this unit's current cell to that unit's expected cell.
                        Vector3 v = (unit1.GetIndex() - movePos).ToVector();
                        float fSqrDist = v.sqrMagnitude;
                        if (fNearDist > fSqrDist)
                        {
                            fNearDist = fSqrDist;
                            nearUnit = unit2;
                        }
                    }
                }


                // unit1の移動範囲を見る
                List<List<INT3>> routes = GetRoutes(map, new List<INT3>() { unit1.GetIndex() }, unit1.GetMobility() + 1);
                // Routes from GetRoutes are padded by repeating their last cell to 1 + mobility
                // entries and the start cell is dropped, giving one cell per step like a player's
                // plan; e.g. mobility 2 and route [s, a] become [a, a].
                routes.ForEach((List<INT3> route) =>
                {
                    if (route.Count > 0)
                    {
                        for (int i = route.Count - 1; i < unit1.GetMobility(); i++)
                        {
                            route.Add(route[route.Count - 1]);
                        }
                        route.RemoveAt(0);
                    }
                });
                // ルートのスコア計算
                {
                    int highScore = int.MinValue;
                    int highScoreSpell = -1;
                    List<INT3> highScoreMove = new List<INT3>();
                    INT3 highScoreFiring = unit1.GetIndex();

                    // unit1の持つスペルを全部ためす
                    List<INT3> dummyMove = new List<INT3>();
                    // Only affordable spells are tried: type 0 if it deals attack, type 1 if one
                    // firing offset is the caster's own cell (0,0,0), otherwise type 2.
                    for (int spellIndex = 0; spellIndex < unit1.GetNumSpells(); spellIndex++)
                    {
                        Spell spell = unit1.GetSpell(spellIndex);
                        if (unit1.GetSP() < spell.GetCost())
                        {
                            continue;
                        }
                        int nSpellType = -1;
                        if (spell.GetAttack() > 0)
                        { // 攻撃
                            nSpellType = 0;
                        }
                        else if (spell.GetFiringRange().FindIndex((INT3 pos) =>
                        {
                            return pos == new INT3(0, 0, 0);
                        }) != -1)
                        { // 回復
                            nSpellType = 1;
                        }
                        else
                        { // それ以外
                            nSpellType = 2;
                        }

                        // いろんな移動したときについて
                        for (int i = 0; i < routes.Count; i++)
                        {
                            // For each route, damage is the predicted damage at its end cell.
                            INT3 virtualMove = unit1.GetIndex();
                            dummyMove = routes[i];
                            if (dummyMove.Count > 0)
                            {
                                virtualMove = dummyMove[dummyMove.Count - 1];
                            }
                            int damage = 0;
                            {
                                CGroundData data = map.Find((CGroundData obj) =>
                                {
                                    return virtualMove.x == obj.pos.x && virtualMove.z == obj.pos.z;
                                });
                                if (null != data)
                                {
                                    damage = data.damage;
                                }
                            }

                            INT3 virtualFiring = virtualMove;
                            List<INT3> firingRange = spell.GetFiringRange();
                            // Every firing offset from the end cell is scored on each grid column
                            // of its attack area: type 0 gives attack minus damage on a cell
                            // marked with the other team, type 1 gives 100 minus damage when the
                            // area covers the end cell, type 2 gives 100 minus damage minus the
                            // whole-unit distance to the nearest enemy on an unmarked cell. E.g.
                            // attack 30 where 10 damage is predicted scores 20.
                            firingRange.ForEach((INT3 firingPos) =>
                            {
                                virtualFiring = virtualMove + firingPos;
                                List<INT3> atkRange = OffsetAttackRange(unit1, spell, virtualMove, virtualFiring);
                                atkRange.ForEach((INT3 virtualAttack) =>
                                {
                                    CGroundData atkData = map.Find((CGroundData data) =>
                                    {
                                        return virtualAttack.x == data.pos.x && virtualAttack.z == data.pos.z;
                                    });
                                    if (null != atkData)
                                    {
                                        int nScore = int.MinValue;
                                        switch (nSpellType)
                                        {
                                            case 0:
                                                if (atkData.unit != -1 && atkData.unit != unit1.GetTeam())
                                                {
                                                    nScore = spell.GetAttack() - damage;
                                                }
                                                break;
                                            case 1:
                                                if (atkData.pos == virtualMove)
                                                {
                                                    nScore = 100 - damage;
                                                }
                                                break;
                                            case 2:
                                                if (atkData.unit == -1 && null != nearUnit)
                                                {
                                                    float fDist = Vector3.Distance(Utils.IndexToPosition(nearUnit.GetIndex()), virtualFiring.ToVector());
                                                    nScore = 100 - damage - (int)fDist;
                                                }
                                                break;
                                        }
                                        // The strict comparison keeps the first of equal scores;
                                        // the stored target is the global firing cell.
                                        if (nScore > highScore)
                                        {
                                            highScore = nScore;
                                            highScoreMove = new List<INT3>();
                                            highScoreMove = new List<INT3>(dummyMove);
                                            highScoreSpell = spellIndex;
                                            highScoreFiring = virtualFiring;
                                        }
                                    }
                                });
                            });
                        }
                    }

                    // 攻撃スペルが見つからなければ
                    if (highScoreSpell == -1)
                    {
                        // With no scoring spell the unit only moves: a route scores minus the
                        // truncated distance from its end to the nearest enemy's current cell
                        // minus predicted damage there, e.g. distance 3.6 and damage 5 give -8.
                        // The spell stays -1 and the target stays the unit's own cell.
                        highScore = int.MinValue;
                        for (int i = 0; i < routes.Count; i++)
                        {
                            int score = 0;
                            INT3 virtualMove = unit1.GetIndex();
                            dummyMove = routes[i];
                            if (dummyMove.Count > 0)
                            {
                                virtualMove = dummyMove[dummyMove.Count - 1];
                            }
                            if (null != nearUnit)
                            {
                                score -= (int)Vector3.Distance(virtualMove.ToVector(), nearUnit.GetIndex().ToVector());
                            }
                            {
                                CGroundData data = map.Find((CGroundData obj) =>
                                {
                                    return virtualMove.x == obj.pos.x && virtualMove.z == obj.pos.z;
                                });
                                if (null != data)
                                {
                                    score -= data.damage;
                                }
                            }
                            if (score > highScore)
                            {
                                highScore = score;
                                highScoreMove = dummyMove;
                            }
                        }
                    }
                    // The chosen plan is stored on the unit, where COMMUNICATE, the AI of later
                    // units and resolution read it.
                    unit1.SetActData(highScoreMove, highScoreSpell, highScoreFiring);
                }

            }
        }

        /// <summary>
        /// Depth-first enumeration of walks: the path is kept when its last cell matches a grid
        /// column with no marked unit, then each of the four side neighbours is tried with one less
        /// mobility. Below 1 nothing is returned, so mobility m gives paths of at most m cells;
        /// revisits and duplicate paths are kept. E.g. m 2 from s gives [s] plus [s, n] for each
        /// free neighbour, up to 5 paths.
        /// </summary>
        List<List<INT3>> GetRoutes(List<CGroundData> map, List<INT3> move, int mobility)
        {
            List<List<INT3>> routes = new List<List<INT3>>();
            if (mobility < 1)
            {
                return routes;
            }
            INT3 pos = move[move.Count - 1];
            CGroundData data = map.Find((CGroundData obj) =>
            {
                return obj.pos.x == pos.x && obj.pos.z == pos.z && obj.unit == -1;
            });
            if (null != data)
            {
                routes.Add(move);
                List<INT3> n = new List<INT3>();
                // Neighbours keep the y of the cell they came from; the grid match ignores height.
                n.Add(pos + new INT3(1, 0, 0));
                n.Add(pos + new INT3(-1, 0, 0));
                n.Add(pos + new INT3(0, 0, 1));
                n.Add(pos + new INT3(0, 0, -1));
                for (int i = 0; i < n.Count; i++)
                {
                    List<INT3> dummyMove = new List<INT3>(move);
                    dummyMove.Add(n[i]);
                    List<List<INT3>> dummyRoutes = GetRoutes(map, dummyMove, mobility - 1);
                    dummyRoutes.ForEach((List<INT3> route) =>
                    {
                        routes.Add(route);
                    });
                }
            }
            return routes;
        }

        /// <summary>
        /// A left click counts as advance unless the pointer is over the menu's cancel button, so a
        /// click on cancel is not also read as advance.
        /// </summary>
        bool InputtedNext()
        {
            if (!m_ActCanvas.OverCancelButton() && Input.GetMouseButtonDown(0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Back is Escape, mouse button 3, or a click on the menu's cancel button.
        /// </summary>
        bool InputtedPrev()
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(3) || m_ActCanvas.ClickedCancelButton())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Triggers the objects on the unit's cell after it arrives there; a cell without objects
        /// does nothing.
        /// </summary>
        void CheckTrap(Unit unit)
        {
            INT3 index = unit.GetIndex();
            List<StageObject> objs = m_Stage.GetObjects(index);
            if (objs.Count == 0)
            {
                return;
            }

            List<Unit> rHitUnits = new List<Unit>();
            List<INT3> range = new List<INT3>() { index };
            objs.ForEach((StageObject obj) =>
            {
                switch (obj.name)
                {
                    // A unit named Unit_yam passes through Web; any other unit on the cell gets
                    // Web and stops moving, and the cell's layer-1 object is deleted.
                    case "Web":
                        if (unit.name == "Unit_yam")
                        {
                            break;
                        }
                        Attack(range, 0, index, rHitUnits);
                        rHitUnits.ForEach((Unit hitUnit) =>
                        {
                            hitUnit.SetSpecialState("Web");
                            hitUnit.StopMove();
                        });
                        m_Stage.Delete(1, index, Vector3.zero);
                        break;
                    case "Mine":
                        // A Mine shows an effect and deals 30 through Attack, which also clears
                        // the cell's non-Water objects, the mine included; units on the cell stop
                        // moving unless they hold Kekkai.
                        Instantiate(Resources.Load("Buff_ins/effect/char/ntr/at11/efc_ntr_at11_shotDeath"), Utils.IndexToGroundPosition(index), Quaternion.identity);
                        Attack(range, 30, index, rHitUnits);
                        rHitUnits.ForEach((Unit hitUnit) =>
                        {
                            if (!hitUnit.GetSpecialState("Kekkai"))
                            {
                                hitUnit.StopMove();
                            }
                        });
                        break;
                    case "Water":
                        // Water stops every unit except one named Unit_ntr.
                        if (unit.name == "Unit_ntr")
                        {
                        }
                        else
                        {
                            unit.StopMove();
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Same as the full overload, with a throwaway list for hit units.
        /// </summary>
        void Attack(List<INT3> srcRange, int damage, INT3 look)
        {
            Attack(srcRange, damage, look, new List<Unit>());
        }

        /// <summary>
        /// Queues damage on every unit in range. For nonzero damage it first deletes the stage
        /// objects there except Water, each pushed away from the attacker's ground position with
        /// force damage times 0.1, e.g. 30 gives 3. Damage 0 only collects units. Units hit are
        /// appended to rHitUnits; hit points change later in ApplyDamage.
        /// </summary>
        void Attack(List<INT3> srcRange, int damage, INT3 look, List<Unit> rHitUnits)
        {
            // Works on a copy so the caller's range list is left as it was.
            List<INT3> range = new List<INT3>(srcRange);
            {
                if (damage != 0)
                {
                    range.ForEach((INT3 index) =>
                    {
                        {
                            List<StageObject> objs = m_Stage.GetObjects(index);
                            for (int j = objs.Count - 1; j >= 0; j--)
                            {
                                StageObject obj = objs[j];
                                if (obj.name == "Water")
                                {
                                    continue;
                                }
                                Vector3 v = (obj.transform.position - Utils.IndexToGroundPosition(look)).normalized;
                                float fForceAmount = damage * 0.1f;
                                m_Stage.Delete(1, index, v * fForceAmount);
                            }
                        }
                    });
                }
                for (int i = 0; i < m_UnitList.Count; i++)
                {
                    Unit unit = m_UnitList[i];
                    if (null != range.Find((INT3 indexer) =>
                    {
                        return indexer == unit.GetIndex();
                    }))
                    {
                        rHitUnits.Add(unit);
                        if (damage != 0)
                        {
                            unit.AddDamage(damage, look);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks backwards because DeleteUnit removes from m_UnitList; units at exactly 0 HP leave
        /// a grave effect with DestroyTimer LIFE 3 and are removed.
        /// </summary>
        void CheckDead()
        {
            for (int i = m_UnitList.Count - 1; i >= 0; i--)
            {
                Unit unit = m_UnitList[i];
                if (unit.GetHP() == 0)
                {
                    GameObject obj = Instantiate(Resources.Load<GameObject>("Buff_ins/effect/char/com/grave/p_efc_grave"), unit.transform.position, unit.transform.rotation) as GameObject;
                    obj.AddComponent<DestroyTimer>().LIFE = 3;
                    DeleteUnit(unit);
                }
            }
        }


        /// <summary>
        /// Spawns a test effect half a unit below a cell's ground position.
        /// </summary>
        void TestEffect(INT3 index)
        {
            GameObject obj = Utils.InstantiateGameObject("Buff_ins/effect/char/rmu/common/st00/P_efc_rmu_st00_test");
            obj.transform.position = Utils.IndexToGroundPosition(index) + new Vector3(0, -0.5f, 0);
        }

        void MoveCamera()
        {
            Vector3 vMoveVal = Vector3.zero;
            // Scroll zoom is proportional to the current size, at least 1.1 times the input: size
            // 4 with scroll 0.1 becomes 3.6; the result stays within 0.5 to 10.
            cameraSize -= Input.GetAxis("Mouse ScrollWheel") * Mathf.Max(cameraSize, 1.1f);
            cameraSize = Mathf.Clamp(cameraSize, 0.5f, 10);
            cameraWork.SetSizeTo(cameraSize);

            // Right drag orbits at 10 degrees per axis unit, with pitch kept between 1 and 90.
            if (Input.GetMouseButton(1))
            {
                cameraBaseAngle.x += Input.GetAxis("Mouse Y") * 10;
                cameraBaseAngle.y += Input.GetAxis("Mouse X") * 10;
                cameraBaseAngle.x = Mathf.Clamp(cameraBaseAngle.x, 1, 90);
            }
            else if (Input.GetMouseButton(2))
            {
                // Middle drag pans in screen axes, faster when zoomed out.
                vMoveVal.x = -Input.GetAxis("Mouse X") * cameraSize * 0.2f;
                vMoveVal.y = -Input.GetAxis("Mouse Y") * cameraSize * 0.2f;
            }
            // Without a pan, the camera is sent toward the orbit position every frame, so orbit
            // and zoom changes take effect.
            if (vMoveVal == Vector3.zero)
            {
                cameraWork.SetPositionTo(cameraBasePosition + Quaternion.Euler(cameraBaseAngle) * Vector3.up * cameraDist);
                cameraWork.SetLook(cameraBasePosition);
            }
            else
            {
                // A pan that puts the look point more than 10 from the origin is undone, keeping
                // the view near the stage.
                cameraWork.Translate(vMoveVal);
                cameraBasePosition = cameraWork.GetLook();
                if (cameraBasePosition.magnitude > 10)
                {
                    cameraWork.Translate(-vMoveVal);
                    cameraBasePosition = cameraWork.GetLook();
                }
            }
        }

        /// <summary>
        /// Loads the prefab at the resource path, sets its team and appends it, so a new unit takes
        /// the next unit number.
        /// </summary>
        Unit AddUnit(string name, int team)
        {
            Unit unit = Utils.InstantiateGameObject(name).GetComponent<Unit>();
            unit.SetTeam(team);
            m_UnitList.Add(unit);
            return unit;
        }

        /// <summary>
        /// Removing a unit shifts the unit numbers of all units after it in the list.
        /// </summary>
        void DeleteUnit(Unit unit)
        {
            m_UnitList.Remove(unit);
            Destroy(unit.gameObject);
        }

        /// <summary>
        /// Returns the first unit whose cell equals index, or null when the cell is empty.
        /// </summary>
        Unit GetUnit(INT3 index)
        {
            for (int i = 0; i < m_UnitList.Count; i++)
            {
                if (m_UnitList[i].GetIndex() == index)
                {
                    return m_UnitList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for any number outside the list, including -1.
        /// </summary>
        Unit GetUnit(int index)
        {
            if (-1 < index && index < m_UnitList.Count)
            {
                return m_UnitList[index];
            }
            return null;
        }

        /// <summary>
        /// Returns -1 for null or for a unit not in the list.
        /// </summary>
        int GetUnitNo(Unit unit)
        {
            if (unit == null)
            {
                return -1;
            }
            for (int i = 0; i < m_UnitList.Count; i++)
            {
                if (m_UnitList[i] == unit)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Rotates x and z offsets so a range drawn facing +z faces dir: 0 degrees for +z, 90 for
        /// -x, 180 for -z, 270 for +x, tested in that order; a zero dir leaves offsets as they are.
        /// Results are rounded to cells, e.g. (0,0,1) becomes (1,0,0) for +x and (-1,0,0) for -x; y
        /// is kept.
        /// </summary>
        List<INT3> RotateRange(List<INT3> srcRange, INT3 dir)
        {
            List<INT3> dstRange = new List<INT3>();
            float theta = 0;
            if (dir.z > 0)
            {
                theta = 0f;
            }
            else if (dir.x < 0)
            {
                theta = 90 * Mathf.Deg2Rad;
            }
            else if (dir.z < 0)
            {
                theta = 180 * Mathf.Deg2Rad;
            }
            else if (dir.x > 0)
            {
                theta = 270 * Mathf.Deg2Rad;
            }
            for (int i = 0; i < srcRange.Count; i++)
            {
                INT3 n = srcRange[i];
                float x = n.x, z = n.z;
                float xDash = Mathf.Cos(theta) * x - Mathf.Sin(theta) * z;
                float zDash = Mathf.Sin(theta) * x + Mathf.Cos(theta) * z;
                dstRange.Add(new INT3((int)Mathf.Round(xDash), n.y, (int)Mathf.Round(zDash)));
            }

            return dstRange;
        }

        /// <summary>
        /// Same as the full overload, with one throwaway list used for both shot ends and walls.
        /// </summary>
        List<INT3> OffsetAttackRange(Unit unit, Spell spell, INT3 unitPos, INT3 attackPos)
        {
            List<INT3> tmp = new List<INT3>();
            return OffsetAttackRange(unit, spell, unitPos, attackPos, tmp, tmp);
        }

        /// <summary>
        /// Builds the cells a spell hits when cast from unitPos at attackPos. The offset keeps only
        /// its dominant axis to give a direction and a reach, e.g. (3,0,-1) gives direction (1,0,0)
        /// and reach 3; equal x and z sizes keep both axes. The rotated range is then placed by
        /// range type.
        /// </summary>
        List<INT3> OffsetAttackRange(Unit unit, Spell spell, INT3 unitPos, INT3 attackPos, List<INT3> rShotEnds, List<INT3> rHitWalls)
        {

            INT3 dir = attackPos - unitPos;
            dir.y = 0;
            if (Mathf.Abs(dir.x) > Mathf.Abs(dir.z))
            {
                dir.z = 0;
            }
            if (Mathf.Abs(dir.x) < Mathf.Abs(dir.z))
            {
                dir.x = 0;
            }
            int amount = Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.z));
            dir.x = Mathf.Clamp(dir.x, -1, 1);
            dir.z = Mathf.Clamp(dir.z, -1, 1);

            List<INT3> src = new List<INT3>(RotateRange(spell.GetAttackRange(), dir));

            #region 直線攻撃の射程を決める
            // toWater walks up to reach steps, stopping before a cell whose top is higher than the
            // caster.
            INT3 toWater = new INT3(unitPos);
            for (int idx = 0; idx < amount; idx++)
            {
                if (m_Stage.GetTopIndex(toWater + dir).y > unitPos.y)
                {
                    break;
                }
                toWater += dir;
            }

            // toWall walks until a top cell holds an obstacle; bombs step back to land before it,
            // other types stop on it.
            INT3 toWall = new INT3(unitPos);
            for (int idx = 0; idx < amount; idx++)
            {
                toWall += dir;
                if (m_Stage.IsObstacle(m_Stage.GetTopIndex(toWall)))
                {
                    if (spell.GetRangeType() == Spell.enumType.HORIZONTAL_BOMB)
                    {
                        toWall -= dir;
                    }
                    break;
                }
            }
            // toUnit walks until another unit stands exactly on the cell, or ends at full reach.
            INT3 toUnit = new INT3(unitPos);
            for (int idx = 0; idx < amount; idx++)
            {
                toUnit += dir;
                if (null != m_UnitList.Find((Unit unit2) =>
                {
                    return unit != unit2 && unit2.GetIndex() == toUnit;
                }))
                {
                    break;
                }
            }

            // Stop point: the nearer of toWater and toWall (toWater on a tie), replaced by toUnit
            // when it is strictly nearer than both. E.g. reach 3, wall at 2 and unit at 1 give the
            // unit's cell.
            float distToUnit = Vector3.Magnitude((toUnit - unitPos).ToVector());
            float distToWater = Vector3.Magnitude((toWater - unitPos).ToVector());
            float distToWall = Vector3.Magnitude((toWall - unitPos).ToVector());
            INT3 shortestIndex = toWater;
            if (distToWater > distToWall)
            {
                shortestIndex = toWall;
            }
            if (Mathf.Min(distToWater, distToWall) > distToUnit)
            {
                shortestIndex = toUnit;
            }
            #endregion

            // Output lists are cleared here, so any contents passed in by the caller are lost.
            rShotEnds.Clear();
            rHitWalls.Clear();

            INT3 top = new INT3(m_Stage.GetTopIndex(attackPos));
            List<INT3> dst = new List<INT3>();
            switch (spell.GetRangeType())
            {
                case Spell.enumType.HORIZONTAL_LASER:
                    // 横レーザー
                    // ステージやユニットに当たるまでまっすぐ
                    for (int i = 0; i < src.Count; i++)
                    {
                        // Laser: the range is placed at attackPos, and every range cell with no
                        // range cell behind it along dir starts a beam.
                        src[i] += attackPos;
                    }
                    List<INT3> start = new List<INT3>();
                    src.ForEach((INT3 pos1) =>
                    {
                        if (src.FindIndex((INT3 pos2) =>
                        {
                            return pos2 == pos1 - dir;
                        }) == -1)
                        {
                            start.Add(pos1);
                        }
                    });
                    start.ForEach((INT3 pos) =>
                    {
                        // Each beam moves along dir while inside the range, stopping at the
                        // previous cell when it leaves it or meets a chip directly above. It hits
                        // only top-surface cells and stops on a Kekkai unit's cell after including
                        // it.
                        while (true)
                        {
                            if (src.FindIndex((INT3 pos2) =>
                            {
                                return pos == pos2;
                            }) == -1)
                            {
                                rShotEnds.Add(pos - dir);
                                break;
                            }
                            if (null != m_Stage.GetChip(pos + new INT3(0, 1, 0)))
                            {
                                rHitWalls.Add(pos);
                                rShotEnds.Add(pos - dir);
                                break;
                            }
                            if (m_Stage.GetTopIndex(pos) == pos)
                            {
                                dst.Add(pos);
                            }
                            if (null != m_UnitList.Find((Unit u) =>
                            {
                                return pos == u.GetIndex() && u.GetSpecialState("Kekkai");
                            }))
                            {
                                rHitWalls.Add(pos);
                                rShotEnds.Add(pos - dir);
                                break;
                            }
                            pos += dir;
                        }
                    });
                    break;
                case Spell.enumType.HORIZONTAL_SHOT:
                    // 横ショット
                    // ステージやユニットに当たったらその手前に停止
                    if (unitPos == shortestIndex)
                    {
                        // Shot: nothing when the stop point is the caster's own cell; otherwise
                        // the range is centred on the stop point and only top-surface cells count.
                        break;
                    }
                    for (int i = 0; i < src.Count; i++)
                    {
                        INT3 d = src[i] + shortestIndex;
                        if (m_Stage.GetTopIndex(d) == d)
                        {
                            dst.Add(d);
                        }
                    }
                    rShotEnds.Add(shortestIndex);
                    rHitWalls.Add(shortestIndex);
                    break;
                case Spell.enumType.HORIZONTAL_BOMB:
                    // 横ボム
                    // ステージやユニットに当たったらその手前に着弾
                    for (int i = 0; i < src.Count; i++)
                    {
                        // Bomb: centred on the stop point, which toWall already moved before any
                        // obstacle; only top-surface cells count.
                        INT3 d = src[i] + shortestIndex;
                        if (m_Stage.GetTopIndex(d) == d)
                        {
                            dst.Add(d);
                        }
                    }
                    rShotEnds.Add(shortestIndex);
                    rHitWalls.Add(shortestIndex);
                    break;
                case Spell.enumType.VERTICAL_LASER:
                    // 縦レーザー
                    // ステージ下から吹き出る
                    for (int i = 0; i < src.Count; i++)
                    {
                        // Vertical laser and shot: centred on the top of the target column, each
                        // cell lifted to its own top, so the area follows terrain.
                        dst.Add(m_Stage.GetTopIndex(src[i] + top));
                    }
                    rShotEnds.Add(top);
                    break;
                case Spell.enumType.VERTICAL_SHOT:
                    // 縦ショット
                    // ステージ下から噴出
                    for (int i = 0; i < src.Count; i++)
                    {
                        dst.Add(m_Stage.GetTopIndex(src[i] + top));
                    }
                    rShotEnds.Add(top);
                    break;
                case Spell.enumType.VERTICAL_BOMB:
                    // 縦ボム
                    for (int i = 0; i < src.Count; i++)
                    {
                        // Vertical bomb: centred on the top of the target column; cells not
                        // exactly on the top surface are dropped.
                        INT3 chk = src[i] + top;
                        if (m_Stage.GetTopIndex(chk) == chk)
                        {
                            dst.Add(chk);
                        }
                    }
                    rShotEnds.Add(top);
                    break;
                default:
                    // Other types: offsets from attackPos as given, kept only on the top surface;
                    // every offset cell, kept or not, becomes a shot end.
                    for (int i = 0; i < src.Count; i++)
                    {
                        INT3 chk = src[i] + attackPos;
                        if (m_Stage.GetTopIndex(chk) == chk)
                        {
                            dst.Add(chk);
                        }
                        rShotEnds.Add(chk);
                    }
                    break;
            }
            return dst;
        }

        private void OnGUI()
        {

        }

        /// <summary>
        /// Receives the peer's plans; ignored unless this side is in COMMUNICATE on the same turn,
        /// and repeats from the one-second resend set the same plans again.
        /// </summary>
        [RPC]
        void RecvActData(int turn, int num, string csv)
        {
            if (m_eState != enumGameState.COMMUNICATE)
            {
                return;
            }
            // Lines split on CR and LF with empty entries removed, so either newline style parses.
            string[] lines = csv.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (turn != m_nTurn)
            {
                return;
            }
            // The turn is marked received before parsing; the next half-second state report tells
            // the peer, which may then start resolving.
            m_nReceivedTurn = turn;
            // Lines beyond num are ignored, and lines with fewer than 15 fields are skipped.
            int count = Mathf.Min(num, lines.Length);
            for (int l = 0; l < count; l++)
            {
                string[] values = lines[l].Split(',');
                if (values.Length < 15)
                {
                    continue;
                }
                TActData act = new TActData();
                act.Init();
                // int.Parse throws FormatException on a non-integer field, which ends the method
                // at that line.
                act.index = int.Parse(values[0]);
                int moveCount = int.Parse(values[1]);
                act.spell = int.Parse(values[2]);
                act.attack = new INT3(int.Parse(values[3]), int.Parse(values[4]), int.Parse(values[5]));
                // Only as many move cells as the step count says are read, at most three.
                if (moveCount > 0)
                {
                    act.move.Add(new INT3(int.Parse(values[6]), int.Parse(values[7]), int.Parse(values[8])));
                }
                if (moveCount > 1)
                {
                    act.move.Add(new INT3(int.Parse(values[9]), int.Parse(values[10]), int.Parse(values[11])));
                }
                if (moveCount > 2)
                {
                    act.move.Add(new INT3(int.Parse(values[12]), int.Parse(values[13]), int.Parse(values[14])));
                }

                // Plans are accepted only for existing units not on the local player's team, with
                // a spell index from -1 up to the unit's spell count minus one.
                Unit unit = GetUnit(act.index);
                if (unit == null || unit.GetTeam() == Global.nPlayerNo)
                {
                    continue;
                }
                if (act.spell < -1 || act.spell >= unit.GetNumSpells())
                {
                    continue;
                }
                unit.SetActData(act.move, act.spell, act.attack);
            }

        }

        /// <summary>
        /// Peer's periodic report: its game state, for the away check in Update, and the last turn
        /// it holds plans for, which COMMUNICATE waits on.
        /// </summary>
        [RPC]
        void RecvOtherState(int gs, int recvedTurn) {
            m_eOtherState = (enumGameState)gs;
            m_nOtherReceivedTurn = recvedTurn;
        }

        /// <summary>
        /// A class, so entries returned by map.Find are references and edits change the grid
        /// itself. unit is the team predicted to stand there, -1 for none, and damage is the sum of
        /// predicted spell attacks.
        /// </summary>
        public class CGroundData
        {
            public INT3 pos = new INT3();
            public int unit = -1;
            public int damage;
            public CGroundData() { }
        }

        /// <summary>
        /// NONE is the zero value, so m_eResult starts as no result.
        /// </summary>
        private enum Result {
            NONE, WIN, LOSE, DRAW, CLEAR
        }

        /// <summary>
        /// DEPLOY_UNIT is the zero value and so the default of m_ePreState and m_eOtherState.
        /// </summary>
        enum enumGameState
        {
            DEPLOY_UNIT,
            INIT,
            SEL_UNIT,
            SEL_MOVEPOS,
            SEL_SPELL,
            SEL_ATKPOS,
            SET_ACTION,
            COMMUNICATE,
            RUN,
            JUDGE,
            SCENE_WAIT,
        }

        /// <summary>
        /// INIT is the zero value, so both run-state fields start at INIT.
        /// </summary>
        enum enumRunState
        {
            INIT,
            MOVE,
            CHANT,
            ATTACK,
            PRE_ATTACK,
            END,
        }
    }
}
