// Stand-in for the Unity engine's 2D physics (not Unity's code): gravity on bodies, box overlaps
// reported once per contact, bodies resting on colliders, and ignored layer pairs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public float mass = 1;
        public float gravityScale = 1;
        public bool isKinematic;

        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force * (1 / mass);
    }

    public class Collider2D : Component {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        internal Vector2 center => (Vector2)transform.position + offset;
    }

    public class Collision2D {
        public GameObject gameObject;
    }

    public static class Physics2D {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<(int, int)> ignored = new();
        internal static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new();

        public static void IgnoreLayerCollision(int layer1, int layer2) {
            ignored.Add((layer1, layer2));
            ignored.Add((layer2, layer1));
        }

        internal static void Step(float dt) {
            var boxes = Engine.Active().SelectMany(o => o.components.OfType<BoxCollider2D>())
                .Select(box => (box, body: box.GetComponent<Rigidbody2D>())).ToList();
            foreach (var body in Engine.Active().Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null && !b.isKinematic)) {
                body.velocity += gravity * (body.gravityScale * dt);
                body.transform.position += (Vector3)(body.velocity * dt);
            }
            var touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++) {
                    var (a, bodyA) = boxes[i];
                    var (b, bodyB) = boxes[j];
                    // A script may have hidden either one this step.
                    if (bodyA == null && bodyB == null || !a.gameObject.active || !b.gameObject.active
                        || ignored.Contains((a.gameObject.layer, b.gameObject.layer)) || !Overlap(a, b)) continue;
                    touching.Add((a, b));
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Only a body against a collider without a body is pushed out. Two solid
                    // bodies that overlap pass through each other here, whereas Unity separates
                    // them.
                    if (!trigger && bodyB == null) Rest(a, bodyA, b, dt);
                    if (!trigger && bodyA == null) Rest(b, bodyB, a, dt);
                    // Only Enter messages are sent. Unlike Unity, no Stay or Exit message is sent
                    // while a contact goes on or when it ends.
                    if (contacts.Contains((a, b))) continue;
                    if (trigger) {
                        Send(a, "OnTriggerEnter2D", b);
                        Send(b, "OnTriggerEnter2D", a);
                    } else {
                        Send(a, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                        Send(b, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    }
                }
            contacts = touching;
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b) =>
            Mathf.Abs(a.center.x - b.center.x) < (a.size.x + b.size.x) / 2 && Mathf.Abs(a.center.y - b.center.y) < (a.size.y + b.size.y) / 2;

        // Sets the body on top of the collider, stops its fall and slows its slide (friction 0.4).
        static void Rest(BoxCollider2D box, Rigidbody2D body, BoxCollider2D ground, float dt) {
            var position = body.transform.position;
            position.y = ground.center.y + ground.size.y / 2 + box.size.y / 2 - box.offset.y;
            body.transform.position = position;
            if (body.velocity.y < 0) body.velocity.y = 0;
            float friction = 0.4f * -gravity.y * body.gravityScale * dt;
            body.velocity.x -= Math.Clamp(body.velocity.x, -friction, friction);
        }

        static void Send(Collider2D collider, string message, object arg) {
            foreach (var script in collider.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Call(script, message, arg);
        }
    }
}
