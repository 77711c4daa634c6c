/*
 * A feeding machine eats a set number of fruits and then breaks open linked ground pieces. Eat
 * accepts a fruit only while idle. It plays eat, counts the fruit, updates a speech-bubble
 * countdown, and queues idle again or, once fed, the opening animation. UpdateForMachine resolves
 * TRIGGER ids into MachineGround objects, explodes the fruit half a second into eat, and partway
 * through opening executes the grounds with shake, vibration and particles. Fed state kept at a
 * checkpoint makes reset restore the open state without replaying effects. A nested bubble
 * machine, which the owner creates and adds to the machine layer, draws the remaining count as
 * screen-scaled text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Oozi.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;

namespace Oozi
{
    public class MachineEat : Machine
    {
        private AnimationDefinition idle;
        private AnimationDefinition idleToIdleEnd;
        private AnimationDefinition idleEnd;
        private AnimationDefinition eat;

        List<MachineGround> grounds = new List<MachineGround>();
        int numEatenFruits = 0;
        int hunger = 0;
        bool stayOpen = false;
        bool wallDestroyed = false;
        MachineFruit fruit;
        MachineSpeechBubble bubble;

        /// <summary>
        /// With a hunger of 2, this is true after the second fruit.
        /// </summary>
        public bool IsFed()
        {
            return numEatenFruits >= hunger;
        }

        public MachineEat(ModelGameObject gameObject) : base(gameObject) { }

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");
            eat = loadAnimation("eat");
            idleToIdleEnd = loadAnimation("Idle_To_IdleEnd");
            idleEnd = loadAnimation("IdleEnd");
            
            animation = idle;

            earlyDraw = true;

            // Hunger comes from the script's FRUITS value, with 2 passed as the fallback.
            hunger = (int)Utils.findFloatValue(script, "FRUITS", 2);

            // The bubble must exist before reset runs, because reset calls bubble.Show.
            bubble = MachineSpeechBubble.Create(level, gameObject, gameObject.definitionId);

            reset();
        }

        public override void UpdateForMachine()
        {
            // Trigger ids are parsed as integers and each trigger found is cast to MachineGround.
            // This runs on updates while the list is still empty.
            if( grounds.Count == 0 && script != null && script.Contains("TRIGGER") )
                foreach (string id in Utils.findAction(script, ScriptCommands.TRIGGER))
                    grounds.Add((MachineGround)level.findTrigger(Int32.Parse(id)));

            if (animation == idleToIdleEnd && isAnimationFinished())
                animation = idleEnd;

            // Half a second into eat the fruit is exploded; the dead check limits this to a fruit
            // that is still alive.
            if (animation == eat && animationTime > 0.5f && !fruit.dead) {
                fruit.explode();
                Level.Get.playSound("W4_Fruit_Eaten", WorldCenter);
            }


            // At 0.47 seconds into the opening, the grounds are executed once, guarded by
            // wallDestroyed. Distortion particles fire 60 and 180 units along X and 200 on Y from
            // the machine.
            if (animation == idleToIdleEnd && animationTime > 0.47f && !wallDestroyed)
            {
                wallDestroyed = true;
                level.playSound("Ground_Break", world);
                Level.Get.levelScreenCamera.shaking = 0.7f;
                InputModule.Get.MainController.SetVibration(0.85f);

                TheGame.Get.ParticleManager.TriggerParticle("stompDistortion", world + new Vector3(60, 200, 0.0f));
                TheGame.Get.ParticleManager.TriggerParticle("stompDistortion", world + new Vector3(180, 200, 0.0f));

                foreach (MachineGround gr in grounds)
                    gr.execute(null, null);
            }
        }

        public void Eat(MachineFruit fruit)
        {
            // Fruits arriving during eat or after opening are ignored. With a hunger of 2, the
            // first fruit shows 1 in the bubble; the second shows 0, then hides the bubble and
            // queues the opening.
            if (animation == idle) 
            {
                animation = eat;
                numEatenFruits++;

                bubble.Show(hunger - numEatenFruits);

                if (numEatenFruits >= hunger)
                {
                    nextAnimation = idleToIdleEnd;
                    bubble.Hide();
                }
                else
                    nextAnimation = idle;

                this.fruit = fruit;
                fruit.stage = MachineCarriedItem.Stage.Unpickable;
                fruit.isEaten = true;            
            }
        }

        public override void StoreCheckpointState()
        {
            base.StoreCheckpointState();
            // stayOpen is set only if the eaten count exactly equals hunger when the checkpoint is
            // stored.
            if (numEatenFruits == hunger)
                stayOpen = true;
        }

        public override void reset()
        {
            base.reset();

            // A machine that is not open restarts with a zero count and the full hunger shown in
            // the bubble.
            if (!stayOpen) {
                numEatenFruits = 0;
                animation = idle;
                wallDestroyed = false;
                bubble.Show(hunger);
            }
            else
            { // stay open after eating the fruits
                animation = idleEnd;
                wallDestroyed = true;

                // When staying open, the grounds are marked dead and their collision is removed,
                // rather than executed again.
                foreach (MachineGround gr in grounds)
                {
                    gr.dead = true;
                    gr.RemoveCollision();
                }   
            }
        }

        /// <summary>
        /// A speech bubble placed beside its owner, drawing a number over the bubble animation.
        /// </summary>
        public class MachineSpeechBubble : Machine
        {
            private AnimationDefinition idle;
            private AnimationDefinition show;
            private AnimationDefinition hide;

            private int count = 0;
            IndieEngine.Components.D2.D2Text timer;

            public MachineSpeechBubble(ModelGameObject gameObject) : base(gameObject) 
            {
                timer = new IndieEngine.Components.D2.D2Text(null);
                timer.SetFont("small");
            }

            public static MachineSpeechBubble Create(Level level, ModelGameObject ownerGameObject, int definitionID) 
            {
                ModelGameObject bubbleGo = new ModelGameObject();
                // The bubble's id is derived from its owner's: owner id 5 gives -10005. It is
                // placed 134 units right of the owner and -20 on Y.
                bubbleGo.id = -(10000 + ownerGameObject.id);
                bubbleGo.definitionId = definitionID;
                bubbleGo.world = ownerGameObject.world + new Vector3(134, -20, 0);
                bubbleGo.type = RegionType.Object;

                MachineSpeechBubble machine = new MachineSpeechBubble(bubbleGo);
                machine.LoadContent(level);
                level.machineLayer.add(machine);

                return machine;
            }

            public override void LoadContentForMachine()
            {
                base.LoadContentForMachine();
                idle = animation = level.loadAnimation("skel/GUI/W4_SpeechBallon_01/W4_SpeechBallon_01_idle");
                show = level.loadAnimation("skel/GUI/W4_SpeechBallon_01/W4_SpeechBallon_01_Show");
                show.isLooped = false;

                hide = level.loadAnimation("skel/GUI/W4_SpeechBallon_01/W4_SpeechBallon_01_Hide");
                hide.isLooped = false;
            }

            /// <summary>
            /// Show switches to the idle animation and stores the number to draw.
            /// </summary>
            public void Show(int count)
            {
                animation = idle;
                this.count = count;
            }

            public void Hide()
            {
                animation = hide;
            }

            public override void Draw(Matrix viewMatrix, Matrix projectionMatrix)
            {
                base.Draw(viewMatrix, projectionMatrix);

                float alpha = 1;

                // The show animation fades the text in linearly. The hide animation fades it out,
                // clamped at its end: a 0.4 second hide at 0.1 seconds gives an alpha of 0.75, and
                // 0 from 0.4 seconds on.
                if (animation == show)
                    alpha = animationTime / animation.totalAnimationTime;
                    
                if (animation == hide) {
                    alpha = 1 - Math.Min(animationTime, animation.totalAnimationTime) / animation.totalAnimationTime;
                }

                Viewport vVector = IndieEngine.GraphicsModule.Get.GraphicsDevice.Viewport;
                Vector3 plus = new Vector3(-25, -83, 0);
                Vector3 baseVectorA = vVector.Project(world + collisionBox.center + plus, projectionMatrix, viewMatrix, Matrix.Identity);
                Vector3 baseVectorB = vVector.Project(world + collisionBox.center + plus + new Vector3(100,0,0), projectionMatrix, viewMatrix, Matrix.Identity);
                // The font size follows the projected screen length of 100 world units: if they
                // span 80 pixels, FontSize is 0.8.
                float distScreen = (baseVectorA - baseVectorB).Length();

                timer.FontSize = distScreen/100;

                // Under letterboxing the text is stretched by 16:9 over the viewport's aspect; a
                // 4:3 viewport gives 1.778 / 1.333, about 1.33.
                timer.yScale = TheGame.Get.GameState.IsLetterboxing ? 16.0f / 9.0f / (IndieEngine.GraphicsModule.Get.ViewportSize.X / IndieEngine.GraphicsModule.Get.ViewportSize.Y) : 1.0f;

                // The text is drawn at the projected point offset (-25, -83) from the collision
                // box centre, with alpha scaled to 0 to 255.
                timer.Position = IndieEngine.Extensions.toVector2(baseVectorA);
                timer.SetText(count.ToString(CultureInfo.InvariantCulture));
                timer.AlphaModifier = (byte)(255.0f * alpha);
                timer.ProcessText();
                timer.PreUpdate();
                timer.Draw(Vector2.Zero);
            }
        }
    }
}
