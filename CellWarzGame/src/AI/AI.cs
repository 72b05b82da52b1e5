/*
 * Steers AI cells. Decide turns a cell's neighbours, its current enemy and a per-type weight set
 * into one steering vector. As side effects it also advances the cell's Attack/Chase/Flee/Wander
 * state and updates its enemy and angle fields. Neighbour forces are gathered first, then the
 * state machine adds at most one enemy-relative force, and the sum is normalised or replaced by a
 * slow random drift. AngleNorm and AngleDiff give the shortest signed turn between two angles,
 * which TailSegmentAct uses to keep a cell trailing its enemy.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ValleRa.Framework;
using CellWarzGame.Actors;
using CellWarzGame.Collections;


namespace CellWarzGame.AI {
    class AI {
        /// <summary>
        /// Attack turns into Chase once the enemy is farther than this, and Chase turns into Attack
        /// once it is closer.
        /// </summary>
        private static float attackDistance = 50;
        /// <summary>
        /// One generator shared by every call, used for target picks and wander drift.
        /// </summary>
        private static Random rand = new Random();

        public AI() { }

        /// <summary>
        /// Returns a unit vector, or a vector of length 0.25 along cell.angle when no force
        /// contributed. Viruses and dying cells get the zero vector and their state is left
        /// untouched.
        /// </summary>
        public static Vector2 Decide(Cell cell) {
            if (cell is Virus) return new Vector2(0, 0);
            IList<DrawableGameNode> allNear = cell.Game.Services.GetService<ICellListService>().GetNearest(cell.Position);
            List<Vector2> decisions = new List<Vector2>();
            if (cell.Action == Cell.ActionState.Death) return new Vector2(0, 0);

            // Per-type weights: separationForce scales the pull toward the enemy in Attack and
            // Chase, alignForce scales same-side spacing, and goToForce scales fleeing. A type not
            // listed keeps all three at zero.
            float separationForce = 0;
            float alignForce = 0;
            float goToForce = 0;

            if (cell.cellType == Cell.CellType.Monk) {
                separationForce = 3;
                alignForce = 1;
                goToForce = 2;
            }

            if (cell.cellType == Cell.CellType.Punk) {
                separationForce = 5;
                alignForce = 2;
                goToForce = 0.5f;
            }

            if (cell.cellType == Cell.CellType.Skunk) {
                separationForce = 4;
                alignForce = 0.5f;
                goToForce = 1;
            }

            //zgromadzenie zmiennych na temat sąsiadów
            foreach (Cell neer in allNear) {
                if (neer == cell) continue;

                Vector2 d = neer.Position - cell.Position;
                float dis = d.Length();
                // Unit direction to the neighbour; the added 0.01 keeps the division finite when
                // two cells share a position.
                d = d / (d.Length() + 0.01f);

                // Same-side spacing: a friend nearer than toClose pushes this cell away and one
                // farther than toFar pulls it closer, each with weight alignForce. Between the two
                // distances a friend has no effect.
                if (neer.side == cell.side) {
                    if (dis < cell.toClose) decisions.Add(-alignForce * d);
                    if (dis > cell.toFar) decisions.Add(alignForce * d);
                }
                // Crowding from any side: within toClose/4 a non-enemy pushes away with weight 5,
                // and within toClose/8 any neighbour, the enemy included, adds weight 20. With
                // toClose 200 those radii are 50 and 25.
                if (dis < cell.toClose / 4) {
                    if (d.X == float.NaN || d.Y == float.NaN) d = new Vector2((float)rand.NextDouble(), (float)rand.NextDouble());
                    if (neer != cell.enemy) {
                        decisions.Add(-5 * d);
                    }
                    if (dis < cell.toClose / 8) decisions.Add(-20 * d);
                }
            }

            //wektor do wroga
            Vector2 enemyDecision = new Vector2(0, 0);
            // A cell never targets itself. With no enemy the state is forced to Wander here,
            // before the state machine, so the Attack, Chase and Flee branches below only run with
            // an enemy set.
            if (cell.enemy == cell) cell.enemy = null;
            if (cell.enemy != null) enemyDecision = new Vector2(cell.enemy.Position.X - cell.Position.X, cell.enemy.Position.Y - cell.Position.Y);
            else cell.Action = Cell.ActionState.Wander;
            // Radius for picking and keeping targets: toClose 200 and toFar 600 give 800, and Flee
            // ends at half of it, 400.
            float wanderDistance = cell.toFar + cell.toClose;

            //Główna maszyna Stanów
            if (cell.Action == Cell.ActionState.Attack) {
                if (cell.enemy != null || (cell.enemy != null && cell.enemy.hp < 0)) {
                    // Attack pulls with three times separationForce (15 for a Punk) and gives up
                    // to Wander when the enemy is invulnerable or below zero hp. At hp 1 or less,
                    // Flee overrides any outcome.
                    if (enemyDecision.Length() > attackDistance) cell.Action = Cell.ActionState.Chase;

                    enemyDecision.Normalize();
                    decisions.Add(separationForce * 3 * enemyDecision);
                    if (cell.enemy.invunlerableTime > 0 || cell.enemy.hp < 0) cell.Action = Cell.ActionState.Wander;
                }                        
                if (cell.hp <= 1) cell.Action = Cell.ActionState.Flee;
            } else if (cell.Action == Cell.ActionState.Chase) {
                if (cell.enemy != null || (cell.enemy != null && cell.enemy.hp < 0)) {
                    // Within 50 units Chase becomes Attack, and beyond wanderDistance it gives up.
                    // An enemy that is on this cell's side also ends the chase.
                    if (enemyDecision.Length() < attackDistance) cell.Action = Cell.ActionState.Attack;
                    if (enemyDecision.Length() > wanderDistance) cell.Action = Cell.ActionState.Wander;

                    enemyDecision.Normalize();
                    decisions.Add(separationForce * enemyDecision);
                    if (cell.enemy.side == cell.side) cell.Action = Cell.ActionState.Wander;
                } else cell.Action = Cell.ActionState.Wander;
                if (cell.hp <= 1) cell.Action = Cell.ActionState.Flee;
            } else if (cell.Action == Cell.ActionState.Flee) {
                // The reversed vector points away from the enemy. Fleeing stops when hp exceeds
                // 25, the enemy is gone or dead, or the gap exceeds half of wanderDistance, but
                // this frame still adds the away force weighted by goToForce.
                enemyDecision *= -1;
                if (cell.hp > 25 || cell.enemy == null || (cell.enemy != null && cell.enemy.hp < 0) || enemyDecision.Length() > (cell.toFar + cell.toClose) / 2) {
                    cell.enemy = null;
                    cell.Action = Cell.ActionState.Wander;
                }
                enemyDecision.Normalize();
                decisions.Add(goToForce * enemyDecision);
            } else if (cell.Action == Cell.ActionState.Wander) {
                // Each other-side cell within wanderDistance has a 2% chance per call of being
                // picked if it is not invulnerable. When several pass, the last one in the list
                // wins.
                Cell toAttack = null;
                foreach (Cell neer in allNear) {
                    if (neer.side == cell.side) continue;
                    if (((neer.Position - cell.Position).Length() < wanderDistance) && (neer != cell))
                        if (rand.NextDouble() > 0.98) {
                            if (neer.invunlerableTime <= 0) toAttack = neer;
                        }
                }
                if (toAttack != null) {
                    cell.enemy = toAttack;
                    cell.Action = Cell.ActionState.Chase;
                }
            }

            //Podsumowanie i wybranie kierunku
            Vector2 decision = new Vector2(0, 0);
            // Entries with NaN components, such as from normalising a zero-length enemy vector,
            // are dropped rather than spoiling the sum.
            foreach (Vector2 d in decisions) {
                if ((!float.IsNaN(d.X)) && (!float.IsNaN(d.Y))) decision += d;
            }
            // No net force: the cell drifts along cell.angle at quarter length while the angle
            // jitters by up to 0.1 radian either way, giving a slow random walk.
            if (decision.Length() == 0) {
                decision.X = (float)Math.Sin(cell.angle) / 4;
                decision.Y = (float)Math.Cos(cell.angle) / 4;
                cell.angle += (float)rand.NextDouble() * 0.2f - 0.1f;
            } else decision.Normalize();

            return decision;
        }

        /// <summary>
        /// Maps an angle into (0, 2π], with zero itself becoming 2π; for example, -π/2 becomes
        /// 3π/2.
        /// </summary>
        public static float AngleNorm(float a) {
            while (a >= MathHelper.TwoPi)
                a -= MathHelper.TwoPi;
            while (a <= 0.0f)
                a += MathHelper.TwoPi;
            return a;
        }

        /// <summary>
        /// Returns the shortest signed turn from a to b. For a 0.1 and b 6.2 the direct gap of 6.1
        /// exceeds π, so a is lifted to 6.383 and the result is -(6.383 - 6.2) = -0.183.
        /// </summary>
        public static float AngleDiff(float a, float b) {
            float sign = 1.0f;
            a = AngleNorm(a);
            b = AngleNorm(b);

            if (Math.Abs(a - b) < Math.PI) {
                return b - a;
            } else {
                if (a < b) {
                    a += MathHelper.TwoPi;
                    sign = -1.0f;
                } else {
                    b += MathHelper.TwoPi;
                    sign = -1.0f;
                }
                return (a - b) * sign;
            }
        }



        /// <summary>
        /// Moves and turns cell to trail cell.enemy, which must be set. For a virus enemy the
        /// target point sits 50 units behind it along its Rotation, and the cell jumps straight
        /// there. Otherwise the cell closes half the gap beyond 50 (at distance 80 it moves 15),
        /// backs off by half the offset when nearer than 20, and holds still in between. In both
        /// cases it turns half the shortest angle toward the original offset.
        /// </summary>
        public static void TailSegmentAct(Actors.Cell cell) {
            Vector2 ac;

            if (cell.enemy.cellType == CellWarzGame.Actors.Cell.CellType.Virus) {
                ac = (cell.enemy.Position + new Vector2((float)Math.Cos(cell.enemy.Rotation) * -50, (float)Math.Sin(cell.enemy.Rotation) * -50)) - cell.Position;
                cell.Translate(ac);
                cell.Rotate(AngleDiff(cell.Rotation, (float)Math.Atan2(ac.Y, ac.X)) / 2);
            } else {
                ac = cell.enemy.Position - cell.Position;
                float bad_dis = 100;
                float too_fast = 50;
                float too_slow = 20;
                Vector2 ac_normalized = Vector2.Normalize(ac);
                if (ac.Length() > bad_dis) {
                    cell.Translate((ac - ac_normalized * 50) * 0.5f);

                } else
                    if (ac.Length() > too_fast) {
                        cell.Translate((ac - ac_normalized * 50) * 0.5f);
                    } else
                        if (ac.Length() < too_slow) {
                            cell.Translate(-0.5f * ac);
                        }
                cell.Rotate(AngleDiff(cell.Rotation, (float)Math.Atan2(ac.Y, ac.X)) / 2);
            }
        }
    }
}
