/*
 * Moves a traffic car along the node graph. SetNode places the car on a node, makes its rigidbody
 * kinematic and picks the first segment. Update then moves the car toward endPos, and on arrival
 * UpdatePoint picks a random next connection, or a nearby begin node of a linked road block.
 * FixedUpdate casts three rays ahead to stop or resume the car, shapes curSpeed through
 * brakeCurve, and spins the wheels. A qualifying collision turns physics on and sets hadAccident.
 * From then on the car only waits until WorldManager despawns it, once the player is far away or
 * behind it.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPC : MonoBehaviour
{

    int updateCounter = 0;

	public Node fromPoint;

	public Node toPoint;

    /// <summary>
    /// When startPos and endPos are equal, as they are at first (both zero), UpdateMoveLogic picks
    /// a segment instead of moving.
    /// </summary>
    protected Vector3 startPos = Vector3.zero;
    protected Vector3 endPos = Vector3.zero;

    protected float startTime;

    protected float journeyLength;

    protected float fracJourney;

    private Quaternion targetRotation;

    private float rotateSpeed = 3f;

    public bool visible = true;

    bool completed = false;

   
    public LayerMask RayCastLayers;

    public float MoveSpeed = 1.5f;

    /// <summary>
    /// Time of the last real canMove change. All brakeCurve progress is measured from here.
    /// </summary>
    float moveStart;

    float curSpeed;

    public AnimationCurve brakeCurve;

    bool canMove = true;

    bool hadAccident = false;

    /// <summary>
    /// Seconds over which brakeCurve progress runs from 0 to 1. For example, 0.75 s after a change
    /// the progress is 0.5.
    /// </summary>
    float accelerationRate = 1.5f;



    /// <summary>
    /// Target speed for the current segment, set by UpdatePoint from the turn angle.
    /// </summary>
    float slowDownSpeed;

    /// <summary>
    /// slowDownSpeed minus curSpeed at the moment UpdatePoint ran. It is negative when the car has
    /// to slow for a turn.
    /// </summary>
    float slowDownDifference;

    float slowDownStart;

    public Rigidbody myRigidBody;

    public List<Transform> Wheels = new List<Transform>();


    


    /// <summary>
    /// A speed of zero or less keeps the current MoveSpeed. Physics stays off (kinematic, no
    /// gravity) until an accident.
    /// </summary>
    public void SetNode(Node node, float speed)
    {
		if(!myRigidBody) {myRigidBody = GetComponent<Rigidbody>();}

		myRigidBody.isKinematic = true;
		myRigidBody.useGravity = false;

        gameObject.transform.position = node.transform.position;

		// Faces the first connection so the car starts out pointing along the road.
		if(node.NodeConnections.Count > 0) { gameObject.transform.rotation = Quaternion.LookRotation( node.NodeConnections[0].transform.position - transform.position ); }

        canMove = true;

        if(speed > 0)
        {
            MoveSpeed = speed;
        }

        curSpeed = MoveSpeed;

        // Making slowDownSpeed equal to curSpeed keeps the turn-slowdown branch in FixedUpdate
        // idle until UpdatePoint sets a target.
        slowDownSpeed = curSpeed;

        hadAccident = false;

        UpdatePoint(node);
    }

    void FixedUpdate()
    {

        if (Application.isEditor)
        {
            Debug.DrawRay(transform.position + new Vector3(0, 1, 0), transform.forward * 16f, Color.green);

            Debug.DrawRay(transform.position + new Vector3(0, 1, 0), Quaternion.AngleAxis(25, transform.up) * transform.forward * 7f, Color.green);

            Debug.DrawRay(transform.position + new Vector3(0, 1, 0), Quaternion.AngleAxis(-25, transform.up) * transform.forward * 7f, Color.green);
        }

        // All rays start 1 unit above the car: one straight ahead for 16 units and two at ±25
        // degrees for 7 units. A hit on any of them stops the car.
        if (Physics.Raycast(transform.position + new Vector3(0, 1, 0), transform.forward, 16f, RayCastLayers))
        {
            SwitchCanMove(false);
        }
        else if (Physics.Raycast(transform.position + new Vector3(0, 1, 0), Quaternion.AngleAxis(25, transform.up) * transform.forward, 7f, RayCastLayers))
        {
            SwitchCanMove(false);
        }
        else if (Physics.Raycast(transform.position + new Vector3(0, 1, 0), Quaternion.AngleAxis(-25, transform.up) * transform.forward, 7f, RayCastLayers))
        {
            SwitchCanMove(false);
        }
        else
        {
            SwitchCanMove(true);
        }

        if (canMove && curSpeed < MoveSpeed)
        {
            // When accelerating, curSpeed is MoveSpeed times the curve value. With MoveSpeed 10
            // and a curve value of 0.5, that gives 5.
            float brakeProgress = Mathf.Clamp01((Time.time - moveStart) / accelerationRate);
            curSpeed = Mathf.Clamp(MoveSpeed * brakeCurve.Evaluate(brakeProgress), 0f, MoveSpeed);
        }
        else if(slowDownSpeed != curSpeed)
        {
            float brakeProgress2 = Mathf.Clamp01((Time.time - moveStart) / accelerationRate);
            // The car eases toward the turn target. With MoveSpeed 10 and slowDownSpeed 5,
            // slowDownDifference is -5, so a curve value of 1 gives 10 - 5 = 5.
            curSpeed = Mathf.Clamp(MoveSpeed + slowDownDifference * brakeCurve.Evaluate(brakeProgress2), 0f, MoveSpeed);
        }
        
        if (!canMove && curSpeed > 0f)
        {
            float brakeProgress = Mathf.Clamp01((Time.time - moveStart) / accelerationRate);
            // When braking, the speed is scaled by one minus the curve, so a curve value of 1
            // brings the car to a stop.
            curSpeed = Mathf.Clamp(MoveSpeed * (1f - brakeCurve.Evaluate(brakeProgress)), 0f, MoveSpeed);
        }

        if (!hadAccident)
        {
            // Wheel spin in degrees per second scales with the speed fraction: 500 at full speed,
            // 250 at half speed.
            float wheelAmount = 500 * (curSpeed / MoveSpeed);

            foreach (Transform t in Wheels)
            {
                t.transform.Rotate(Vector3.right * Time.deltaTime * wheelAmount);
            }
        }
    }


    void SwitchCanMove(bool state)
    {
        // A call with the same state leaves moveStart alone, so the per-step calls from
        // FixedUpdate do not restart the curve.
        if(canMove == state) { return; }

        canMove = state;

        moveStart = Time.time;
        
    }

    void Update()
    {

        UpdateMoveLogic();

    }

    public void UpdateMoveLogic()
    {
        

        if(hadAccident)
        {
			// The car despawns once the player is more than 100 units away (squared 10000), or
			// more than 10 units behind it along its forward direction. The return skips all
			// movement in the meantime.
			if((GameData.instance.curPlayer.transform.position - gameObject.transform.position).sqrMagnitude > 10000f || Vector3.Dot(transform.TransformDirection(Vector3.forward), GameData.instance.curPlayer.transform.position - transform.position) < -10f)
            {
                Despawn();
            }
            return;
        }

        // A stopped car that is almost still does nothing.
        if (!canMove && curSpeed < 0.05f)
        {
            return;
        }

       
                     
        if (endPos == startPos)
        {
            UpdatePoint();
        }
        else
        {
            if (endPos != startPos)
            {
                MoveNPC();
            }
            
        }
    }

    /// <summary>
    /// In tutorial, arcade or free ride, any collision counts as an accident and raises no
    /// violation. In other modes only truck or traffic tags count, and those raise an Accident
    /// violation.
    /// </summary>
    public void OnCollisionEnter(Collision other)
    {
        if(hadAccident) { return; }

        if (GameData.instance.IsTutorial || GameData.instance.gameState == GameData.GameState.Arcade || GameData.instance.gameState == GameData.GameState.FreeRide)
        {
            myRigidBody.isKinematic = false;
		    myRigidBody.useGravity = true;

            hadAccident = true;

            return;
        }

        if (other.gameObject.tag == "TruckColliders" || other.gameObject.tag == "Truck" || other.gameObject.tag == "Traffic")
        {
            myRigidBody.isKinematic = false;
		    myRigidBody.useGravity = true;

            hadAccident = true;

            ViolationManager.instance.RaiseEvent(ViolationManager.ViolationType.Accident);
        }
    } 

    void MoveNPC()
    {
        // MoveTowards never passes endPos, so the arrival check below is reached.
        transform.position =  Vector3.MoveTowards(transform.position, endPos, curSpeed * Time.deltaTime);
       

        //Stop logic
        if ((transform.position - endPos).sqrMagnitude < 0.01f)
        {
            UpdatePoint();
        }

        if (transform.position != endPos)
        {
			targetRotation = Quaternion.LookRotation( endPos - transform.position );
			// Each frame the car turns a fraction rotateSpeed × deltaTime of the way toward its
			// heading, capped at 1.
			float targetSpeed = Mathf.Min(rotateSpeed * Time.deltaTime, 1.0f); 
			transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, targetSpeed);
        }
    }
    

    
    /// <summary>
    /// Without an argument the car continues from toPoint. With one, it starts a route at that
    /// node.
    /// </summary>
    public void UpdatePoint(Node _startPoint = null)
    {
        if (_startPoint == null && toPoint == null) { return; }


        // Past 200 units from the player (squared 40000) the car despawns instead of routing.
        if ((GameData.instance.curPlayer.transform.position - gameObject.transform.position).sqrMagnitude > 40000f)
        {
            Despawn();
            return;
        }

		Node startNode = _startPoint == null ? toPoint : _startPoint;

		List<Node> connections = new List<Node>(startNode.NodeConnections);

		if(startNode.NodeConnections.Count == 0)
        {
			// The node's grandparent is looked up for the RoadBlock that owns it.
			RoadBlock testBlock = startNode.transform.parent.parent.GetComponent<RoadBlock>();

            toPoint = null;

            if(testBlock != null)
            {
                foreach(RoadBlock roadblock in testBlock.RoadBlockConnections)
                {
                    if(roadblock == null)
                    {
                        Debug.LogWarning("FixMe!!!!:  block");
						continue;
                    }

                    foreach(Node node in roadblock.myNodeNetwork.BeginNodes)
                    {
                        if(node == null)
                        {
                            Debug.LogWarning("FixMe!!!!!!:  node");
							continue;
                        }

						// A begin node within about 2.24 units (squared 5) of the dead end is
						// taken as the road's continuation. The first match wins.
						if((startNode.transform.position - node.transform.position).sqrMagnitude < 5f)
                        {
                            toPoint = node;
							break;
                        }
                    }

					if(toPoint != null)
                    {
						// This returns without setting a new segment. The car still sits at
						// endPos, so the next MoveNPC call reaches UpdatePoint again, which then
						// routes on from the begin node.
						return;
                    }
                }
            }
			if(toPoint == null)
			{
				// No road goes on: the car waits at the node, which keeps it checked here each
				// frame, so it despawns once the player is far away.
				toPoint = startNode;
				return;
			}
        }
		else
		{
			// The next node is picked at random with equal chance among the connections. The
			// integer Random.Range excludes its upper bound.
			toPoint = connections[UnityEngine.Random.Range(0, connections.Count)];
		}
                             
		fromPoint = startNode;

		if(toPoint == null) { return; }

        startPos = fromPoint.transform.position;
        endPos = toPoint.transform.position;

		float angle = Vector3.Angle(endPos - transform.position, transform.forward);

		// Each 25 degrees of turn removes half of MoveSpeed. At 0 degrees the target is full
		// speed, at 25 degrees half speed, and at 50 degrees or more the car stops.
		float dif = angle / 25f;

		dif *= 0.5f;

		slowDownSpeed = Mathf.Clamp(MoveSpeed - (dif * MoveSpeed), 0f, MoveSpeed);

        slowDownDifference = slowDownSpeed - curSpeed;

        slowDownStart = Time.time;


        // A segment longer than about 86.6 units (squared 7500) despawns the car.
        if ((endPos - startPos).sqrMagnitude > 7500f)
        {
            Despawn();
			return;
        }
	}

    public void Despawn()
    {
       // WorldManager handles despawning. OnDestroy below also notifies it through CheckRemove.
       WorldManager.instance.DespawnNPC(this);
    }

    void OnDestroy()
    {
        WorldManager.instance.CheckRemove(this);
    }

    
}
