/*
 * Turns a semicolon-separated script into a looping list of steps that move an ISequence: straight
 * moves, circles, jumps and waits. Only commands between SEQ_START and SEQ_END become steps, and
 * SEQ_SPEED sets the speed for moves built after it. update advances the current step and, when
 * its time passes the end, starts the next step at its start, wrapping to the first. When time
 * drops below zero, it enters the previous step at its end, so negative time units play the loop
 * backwards. reset returns to the first step, places the enemy, and then steps backwards by
 * TIME_OFFSET.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Oozi.Model;
using System.Globalization;

namespace Oozi {

    public class SequenceEngine {
        public static string SEQ_START = "SEQ_START";
        private static string SEQ_END = "SEQ_END";
        private static string SEQ_JUMP = "SEQ_JUMP";
        private static string SEQ_CIRCLE = "SEQ_CIRCLE";
        private static string SEQ_SPEED = "SEQ_SPEED";
        private static string SEQ_MOVE = "SEQ_MOVE";
        private static string SEQ_WAIT = "SEQ_WAIT";

        private ISequence enemy;

        /// <summary>
        /// The step currently driving the enemy; always an element of seq after construction.
        /// </summary>
        public SequenceStep sequence { get; private set;}
        private List<SequenceStep> seq = new List<SequenceStep>();
        private int seqIndex;

        private Level level;

        /// <summary>
        /// Read by each SequenceMove constructor during parse, so a SEQ_SPEED command affects only
        /// moves listed after it.
        /// </summary>
        public float currentSpeed;
        private float timeOffset;
    
        /// <summary>
        /// parse must run before reset, which reads seq[0]; a script that yields no steps makes
        /// that index throw.
        /// </summary>
        public SequenceEngine(ISequence enemy, String script, Level level) {
            this.enemy = enemy;
            this.level = level;
            parse(script);
            reset();                    
        }

        public void update(float timeUnit) {
            sequence.update(timeUnit);
            // Example: a step lasting 2 with g at 1.99 and update(0.02) reaches g 2.01, so the
            // next step starts with g 0.
            if (sequence.isEnd()) {
                seqIndex++;
                if (seqIndex >= seq.Count) seqIndex = 0;
                sequence = seq[seqIndex];
                sequence.initialize();                
            }

            // After a negative update, g below 0 switches to the previous step (wrapping to the
            // last) with g set to its total time.
            if (sequence.isStart()) {
                seqIndex--;
                if (seqIndex < 0) seqIndex = seq.Count - 1;
                sequence = seq[seqIndex];
                sequence.initializeAtEnd();                
            }       
        }

        public void reset() {
            seqIndex = 0;
            sequence = seq[seqIndex];
            sequence.initialize();
            enemy.startPosition = sequence.start;
            var time = timeOffset;
            // Rewinds in slices of 0.0166 until the offset is used up. For example, 0.05 takes
            // four slices (0.05 → 0.0334 → 0.0168 → 0.0002 → −0.0164), about 0.066 in total.
            while (time > 0) {
                float part = 0.0166f;

                time -= part;
                update(-part);
            }
        }

        private void parse(String script) {
            bool isSequence = false;
            // Read from the whole script with 0 passed as the fallback value.
            this.timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0);

            this.currentSpeed = enemy.MOVE_SPEED;
            
            Vector3 lastEnd = Vector3.Zero;
            // Markers are exact string matches, so SEQ_START and SEQ_END must have no surrounding
            // spaces. Inside the block, spaces are removed and the command splits on '=' and ',',
            // e.g. "SEQ_MOVE = A, B" → [SEQ_MOVE, A, B].
            foreach (String cmd in script.Split(';')) {
                if (SEQ_END == cmd) {
                    // Wait steps take their position from neighbours: a first wait uses the second
                    // step's start, a last wait the previous step's end, and a middle wait the
                    // next step's start.
                    for (int i = 0; i < seq.Count; i++) {
                        if (seq[i] is SequenceWait) {
                            if (i == 0) {
                                seq[0].start = seq[1].start;
                            } else if (i == seq.Count - 1) {
                                seq[i].start = seq[i - 1].end;
                            } else {
                                seq[i].start = seq[i + 1].start;
                            }
                        }                    
                    }
                                        
                    break;
                }
                
                // Checked before SEQ_START sets the flag, so the SEQ_START command itself is never
                // parsed as a step.
                if (isSequence) {
                    String[] keyValue = cmd.Replace(" ", "").Split(new char[] { '=', ',' });
                    if (SEQ_MOVE == keyValue[0]) {
                        // The end of the latest move, used as the wait position until SEQ_END
                        // reassigns wait starts.
                        lastEnd = level.getMarkerPosition(keyValue[2]);
                        seq.Add(new SequenceMove(enemy, level.getMarkerPosition(keyValue[1]), lastEnd, this));
                    }else if(SEQ_CIRCLE == keyValue[0]){
                        // Circle arguments: centre marker, radius, then speed.
                        seq.Add(new SequenceCircle(enemy, level.getMarkerPosition(keyValue[1]), float.Parse(keyValue[2], CultureInfo.InvariantCulture.NumberFormat), float.Parse(keyValue[3], CultureInfo.InvariantCulture.NumberFormat), this));
                    }else if(SEQ_JUMP == keyValue[0]){
                        // Jump arguments: start marker, end marker, and a marker whose Y sets the
                        // jump height.
                        seq.Add(new SequenceJump(enemy, level.getMarkerPosition(keyValue[1]), level.getMarkerPosition(keyValue[2]), level.getMarkerPosition(keyValue[3])));
                    }else if(SEQ_WAIT == keyValue[0]){
                        // The value is divided by 1000, e.g. "SEQ_WAIT=500" gives a wait of 0.5.
                        seq.Add(new SequenceWait(enemy, float.Parse(keyValue[1], CultureInfo.InvariantCulture.NumberFormat) / 1000, lastEnd));
                    } else if (SEQ_SPEED == keyValue[0]) {
                        currentSpeed = float.Parse(keyValue[1], CultureInfo.InvariantCulture.NumberFormat);
                    }
                }

                if (SEQ_START == cmd) {
                    isSequence = true;
                }
            }
        }

        public bool IsFirstStep() {
            return seqIndex == 0;
        }

        public bool IsLastStep() {
            return seqIndex == seq.Count - 1;
        }

        /// <summary>
        /// Null scripts report no sequence rather than throwing.
        /// </summary>
        public static bool isContainSequence(String script) {
            return (script == null) ? false : script.Contains(SEQ_START);
        }
    }   
}
