/*
 * Flies a bird under mouse control. Each frame, Update sorts the pitch (upPercent) into one of
 * five speed bands and eases currentSpeed from oldSpeed toward targetSpeed with SmoothStep, capped
 * at maxSpeed. Mouse movement shifts the rig within ±horizMax and ±vertMax. On a hit,
 * TestForCollisions bends that shift toward a heading reflected off the surface. InputMove turns
 * the rig offset into camera and rig rotation, yaws and drifts this transform, and moves it
 * forward through the model's CharacterController. During the tutorial, InputMove is skipped and
 * Update moves the bird straight ahead unless freeze is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Flight : MonoBehaviour
{
    [HideInInspector]
    public float timeLeftToPickup;
    public bool tutorial = false;
    [HideInInspector]
    public bool freeze = false;

    [Header("Flight Values")]
    public bool invertedFlight;

    public float horizMax;
    public float vertMax;

    public float moveSpeedX;
    public float moveSpeedY;
    public float flightSpeed;
    public float cameraSpeed;

    /// <summary>
    /// The rig's local x divided by horizMax, written by InputMove; it drives camera yaw (×60°),
    /// rig roll (×-60°) and the sideways drift.
    /// </summary>
    public float turnPercent;
    /// <summary>
    /// The rig's local y divided by vertMax, written in InputMove; Update reads it before calling
    /// InputMove, so the speed band follows the previous frame's pitch. Negative values mean the
    /// rig sits below centre and select the faster diving bands.
    /// </summary>
    float upPercent;

    public float currentSpeed;
    Vector3 cameraStartRotation;

    float targetSpeed;
    [Range(0, 2)]
    public float flightChangeScale;
    public float flapBonus;
    public float flapCooldown;
    public float maxSpeed;
    public float fastSpeed;

    [Header("Related Object")]
    public GameObject cameraHolder;
    public RuntimeAnimatorController flightController;
    public Animator anim;
    public GameObject model;
    public GameObject rig;
    public GameObject bird;
    public GameObject flapPrompt;
    public GameObject rightClickPrompt;
    public GameObject movePrompt;
    public Renderer toriRend;
    public Renderer hfRend;

    public GameObject draft1;
    public GameObject draft2;

    public ParticleSystem hyperspeed;
    public ParticleSystem featherburst;
    public ParticleSystem feathertrail;
    
    [Header("Settings")]
    public Color32 toriwhite = new Color32(255, 255, 255, 1);
    public Color32 torired = new Color32(204, 0, 0, 1);
    bool feathersAreWhite;

    bool flapTutorial = false;
    bool hasFlapped = false;

    public bool movetutorial = false;

    /// <summary>
    /// Remembers the current band so that the speed retarget and animator calls run only on the
    /// frame a band is entered, not on every frame.
    /// </summary>
    enum SpeedType {
        horizontal,
        slightDownwards,
        fullDownwards,
        slightUpwards,
        fullUpwards,
        flapping,
        flapEnded
    }
    enum CollisionResult {
        HitWall, None
    }
    private Aura aura;
    SpeedType speedType;
    float toTargetSpeedT;
    float oldSpeed;
    float flapCooldownT;

    [HideInInspector]
    public float mouseSensitivityModifier = 1f;

    public GameObject shadowToriiIsland;
    public StartInvisible regularToriiIsland;

    void Start()
    {
        freeze = false;
        // Captured once so that InputMove sets the camera to fixed offsets from its starting
        // angles instead of adding to its current ones.
        cameraStartRotation = cameraHolder.transform.localRotation.eulerAngles;
        currentSpeed = flightSpeed;
        anim.runtimeAnimatorController = flightController;
        flapPrompt.SetActive(false);
        targetSpeed = flightSpeed;
        oldSpeed = flightSpeed;
        aura = FindObjectOfType<Aura>();
        if(tutorial){
            // FlapTutorial shows flapPrompt after five seconds and arms flapTutorial; the first
            // left click after that hides the prompt and enables the CameraPositionSeeker on
            // "CamFlight".
            StartCoroutine(this.FlapTutorial());
        }
    }
    
    public void InvertFlight()
    {
        // The flag flips the sign of the vertical mouse input in Update.
        invertedFlight = !invertedFlight;
    }
    /// <summary>
    /// Only plays the effects; the speed boost for a flap is set by the caller in Update.
    /// </summary>
    void Flap(){
        
        featherburst.Play();
        feathertrail.Play();
        
    }
    /// <summary>
    /// Each of the five band handlers sets all four bools, so no flag from the previous band is
    /// left on; Arrow is set only for a full dive and Struggling only for a full climb.
    /// </summary>
    void OnSlightDownwards() {
        this.anim.SetBool("Arrow", false);
        this.anim.SetBool("Struggling", false);
        this.anim.SetBool("Going Up", false);
        this.anim.SetBool("Going Down", true);
    }
    void OnFullDownwards() {
        this.anim.SetBool("Arrow", true);
        this.anim.SetBool("Struggling", false);
        this.anim.SetBool("Going Up", false);
        this.anim.SetBool("Going Down", true);
    }
    void OnSlightUpwards() {
        this.anim.SetBool("Arrow", false);
        this.anim.SetBool("Struggling", false);
        this.anim.SetBool("Going Up", true);
        this.anim.SetBool("Going Down", false);
    }
    void OnFullUpwards() {
        this.anim.SetBool("Arrow", false);
        this.anim.SetBool("Struggling", true);
        this.anim.SetBool("Going Up", true);
        this.anim.SetBool("Going Down", false);
    }
    void OnNormalFlight() {
        this.anim.SetBool("Arrow", false);
        this.anim.SetBool("Struggling", false);
        this.anim.SetBool("Going Up", false);
        this.anim.SetBool("Going Down", false);
    }
    IEnumerator FlapTutorial() {
        yield return new WaitForSeconds(5); 
        flapPrompt.SetActive(true);
        this.flapTutorial = true;
    }
  
    /// <summary>
    /// After one yield, this shows movePrompt and clears tutorial, which lets Update call InputMove
    /// again. movetutorial is cleared only if the mouse has moved from the position stored on aura,
    /// and that check is made once.
    /// </summary>
    public IEnumerator MoveTutorial() {
        print("Move Tutorial");
        yield return new WaitForSeconds(0); 
        print("Move Tutorial 2");
        movePrompt.SetActive(true);
        this.tutorial = false;
        
        if (aura.tmpMousePosition != Input.mousePosition){
            print( "Mouse moved");
            this.movetutorial = false;
        }
        
    }

    public void OnFinishTutorial()
    {
        shadowToriiIsland.SetActive(false);
        regularToriiIsland.MakeVisible();
    }
    void Update()
    {
        // Stops the trail that Flap starts.
        if (Input.GetMouseButtonUp(0)){
            this.feathertrail.Stop();
        }
        // Checked every frame, so the drafts and hyperspeed effect switch off as soon as the eased
        // speed drops below fastSpeed.
        if(currentSpeed >= fastSpeed) {
           
            draft1.SetActive(true);
            draft2.SetActive(true);
            this.hyperspeed.Play(); 
        } else {
            
            draft1.SetActive(false);
            draft2.SetActive(false);
            hyperspeed.Stop();

        }
        if(this.flapTutorial && Input.GetMouseButtonDown(0)) {
            this.hasFlapped = true;
            this.flapTutorial = false;
            this.flapPrompt.SetActive(false);
            print("Enabled Camera Position Seeker");
            GameObject.Find("CamFlight").GetComponent<CameraPositionSeeker>().enabled = true;
        }

        
        // Leaving an aura resets the colours to red and clears the grab flags only on the frame
        // the prompt goes from active to inactive.
        if( this.InsideAnAura()) {
            if(!this.rightClickPrompt.activeSelf) {
                this.rightClickPrompt.SetActive(true);
            }
        } else {
            if(this.rightClickPrompt.activeSelf) {
                this.rightClickPrompt.SetActive(false);
                hfRend.material.color = torired;
                toriRend.materials[0].color = torired;
                this.feathersAreWhite = false;
                this.anim.SetBool("ReadyToGrab", false);
                this.anim.SetBool("Grabbed", false);
            }
        }
        if (Input.GetMouseButtonDown(1)) {
            Chirp();
        }
        
        float actualFlightSpeed;
        float actualFlapBonus;
        // Band table: upPercent ≤ -0.9 gives 4× flightSpeed with -0.5× flapBonus; up to -0.3 gives
        // 2× with -0.25×; under 0.3 gives 1×; up to 0.9 gives 0.75× with the full bonus; above
        // that, 0.5× with 1.5×. For example, with flightSpeed 10, flapBonus 4 and upPercent -0.5,
        // the target is 20, or 19 while the button is held.
        if(upPercent <= -0.3) {

            if(upPercent <= -0.9) {

                actualFlightSpeed = 4 * flightSpeed;
                actualFlapBonus = flapBonus * -0.5f;

                // Entering a band restarts the blend from the speed actually reached, so a change
                // in the middle of a blend does not jump.
                if (speedType != SpeedType.fullDownwards){
                    toTargetSpeedT = 0;
                    targetSpeed = actualFlightSpeed;
                    speedType = SpeedType.fullDownwards;
                    oldSpeed = currentSpeed;
                    this.OnFullDownwards();
                }

            } else {

                actualFlightSpeed = 2 * flightSpeed;
                actualFlapBonus = flapBonus * -0.25f;

                if (speedType != SpeedType.slightDownwards){
                    toTargetSpeedT = 0;
                    targetSpeed = actualFlightSpeed;
                    speedType = SpeedType.slightDownwards;
                    oldSpeed = currentSpeed;
                    this.OnSlightDownwards();
                }

            }

        } else if(upPercent >= 0.3) {

            if(upPercent <= 0.9) {

                actualFlightSpeed = 0.75f * flightSpeed;
                actualFlapBonus = flapBonus;

                if (speedType != SpeedType.slightUpwards){
                    toTargetSpeedT = 0;
                    targetSpeed = actualFlightSpeed;
                    speedType = SpeedType.slightUpwards;
                    oldSpeed = currentSpeed;
                    this.OnSlightUpwards();
                }

            } else {

                actualFlightSpeed = 0.5f * flightSpeed;
                actualFlapBonus = flapBonus * 1.5f;

                if (speedType != SpeedType.fullUpwards){
                    toTargetSpeedT = 0;
                    targetSpeed = actualFlightSpeed;
                    speedType = SpeedType.fullUpwards;
                    oldSpeed = currentSpeed;
                    this.OnFullUpwards();
                }

            }

        } else {

            actualFlightSpeed = flightSpeed;
            actualFlapBonus = flapBonus;

            if (speedType != SpeedType.horizontal){
                toTargetSpeedT = 0;
                targetSpeed = flightSpeed;
                speedType = SpeedType.horizontal;
                oldSpeed = currentSpeed;
                this.OnNormalFlight();
            }
        }

        // A press restarts the blend from the current speed and plays the flap effects unless
        // "Heavy Flap" is set. GetMouseButton is also true on the press frame, so the block below
        // replaces this target with the band-scaled bonus in the same frame.
        if (Input.GetMouseButtonDown(0)) {
            if(!this.anim.GetBool("Heavy Flap")) {
                toTargetSpeedT = 0;
                oldSpeed = currentSpeed;
                targetSpeed = actualFlightSpeed + flapBonus;
                this.Flap();
            }
        }
        
        // While the button is held, this sets the target each frame without resetting
        // toTargetSpeedT, so the blend keeps running instead of restarting.
        if (Input.GetMouseButton(0)){
            targetSpeed = actualFlightSpeed + actualFlapBonus;
            if(!this.anim.GetBool("Heavy Flap") && !this.anim.GetBool("Non-Stop")) {
                this.anim.SetBool("Non-Stop", true);   
            }
        } 

        // Releasing the button restarts the blend back down to the band speed.
        if (Input.GetMouseButtonUp(0)){
            toTargetSpeedT = 0;
            oldSpeed = currentSpeed;
            targetSpeed = actualFlightSpeed;
            this.anim.SetBool("Non-Stop", false);
        }

        // The rig's offset from this transform; it is the steering state that InputMove turns into
        // rotation.
        var camPosition = rig.transform.localPosition;
       
        var yMove = Input.GetAxis("Mouse Y") * this.mouseSensitivityModifier;
        var xMove = Input.GetAxis("Mouse X") * this.mouseSensitivityModifier;
        


       
        if (invertedFlight){
            yMove *= -1;
        }


        Vector3 newDirection;
        Vector3 surfaceNormal;

        float distance;

        var turnSpeed = 0f;
        var ascendSpeed = 0f;

        // Clamped so the rig's offset after the move stays within ±horizMax. For example, with
        // horizMax 5 and the rig at x 4, turnMove can be at most 1 and at least -9.
        var turnMove = Mathf.Clamp(xMove * moveSpeedX, -horizMax - camPosition.x, horizMax - camPosition.x);
        var ascendMove = Mathf.Clamp(yMove * moveSpeedY, -vertMax - camPosition.y, vertMax - camPosition.y);

        CollisionResult result = this.TestForCollisions(out newDirection, out surfaceNormal, out distance);

        if (result == CollisionResult.HitWall) {
            // Blends the current forward toward the reflected heading by how close the hit is: a
            // hit at 0.1 of the probe length weights the reflection 0.9.
            newDirection = Vector3.Lerp(rig.transform.forward, newDirection, 1 - distance);

            // Maps the signed angle (-180..180) to -0.5..0.5, which is used directly as the rig's
            // x step. For example, a heading 90° to the right gives 270/360 - 0.5 = 0.25.
            turnSpeed = (Vector3.SignedAngle(model.transform.forward, newDirection, model.transform.up) + 180)/360 - 0.5f;
            ascendSpeed = newDirection.y-rig.transform.forward.y;
            
            // When the player steers the same way as the avoidance, the larger step wins; when the
            // player steers the other way, the avoidance step is kept. Mathf.Sign returns 1 for 0.
            if(Mathf.Sign(turnSpeed) == Mathf.Sign(turnMove)) {
                if (Mathf.Sign(turnSpeed) > 0) {
                    turnSpeed = Mathf.Max(turnSpeed, turnMove);
                } else {
                    turnSpeed = Mathf.Min(turnSpeed, turnMove);
                }
            }
            if(Mathf.Sign(ascendSpeed) == Mathf.Sign(ascendMove)) {
                if (Mathf.Sign(ascendSpeed) > 0) {
                    ascendSpeed = Mathf.Max(ascendSpeed, ascendMove);
                } else {
                    ascendSpeed = Mathf.Min(ascendSpeed, ascendMove);
                }
            }
            // On a nearly flat, upward-facing surface the player keeps full turn control and only
            // the climb is forced.
            if(surfaceNormal.y >= 0.99f) {
                turnSpeed = turnMove;
            }

        } else {
            turnSpeed = turnMove;
            ascendSpeed = ascendMove;
        }
        
        if(!tutorial) {
            this.InputMove(turnSpeed, ascendSpeed);
        }


        // InputMove is skipped during the tutorial, so this moves the bird straight along the
        // rig's forward direction instead.
        if(tutorial && !freeze)
        {
            Vector3 oldPos = model.transform.position;
            Vector3 movementOfSelfPos;
             //source: https://answers.unity.com/questions/1104918/rotating-a-character-controller.html 
            // Had to move it ourselves since there is still charactercontroller collider on
            if(model.GetComponent<CharacterController>().enabled) {
                // The model is detached so the CharacterController moves it in world space and its
                // collisions set the real displacement. The root is then moved by that
                // displacement, and the model is re-parented at its new world position, which
                // keeps its local offset unchanged.
                model.transform.parent = null;
                model.GetComponent<CharacterController>().Move(rig.transform.forward * currentSpeed * Time.deltaTime);
                movementOfSelfPos = model.transform.position - oldPos;
            } else {
                movementOfSelfPos = rig.transform.forward * currentSpeed * Time.deltaTime;
            }

            transform.position += movementOfSelfPos;
            model.transform.parent = rig.transform;
        }
        toTargetSpeedT += Time.deltaTime * flightChangeScale;
        flapCooldownT -= Time.deltaTime * flightChangeScale;
        // SmoothStep from oldSpeed to targetSpeed, with the blend fraction capped at 1 so the
        // speed holds at the target once reached. The result is also capped at maxSpeed.
        currentSpeed = Mathf.Min(maxSpeed, Mathf.SmoothStep(oldSpeed, targetSpeed, Mathf.Min(toTargetSpeedT, 1)));
        GameObject.Find("CamFlight").GetComponent<CameraPositionSeeker>().SetBirdSpeed(currentSpeed, flightSpeed, maxSpeed);
    }

    /// <summary>
    /// Checks every Aura in the scene on each call and is true if any reports inside.
    /// </summary>
    public bool InsideAnAura() {
        var auras = FindObjectsOfType<Aura>();
        foreach (var aura in auras) {
            if(aura.inside == true) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Turns a world direction into a rig offset. The rotation angles are wrapped to -180..180, 45°
    /// of yaw maps to horizMax, and pitch from the camera's starting angle maps to vertMax with its
    /// sign flipped. Only the difference from the current offset is passed on. For example, yaw
    /// 22.5° with horizMax 10 and the rig at x 2 gives xMove 3.
    /// </summary>
    void MoveToDirection(Vector3 direction) {
        var neededRotation = new Quaternion();
        neededRotation.SetFromToRotation(transform.forward, Vector3.Normalize(direction));
        var camRotation = neededRotation.eulerAngles;
        var xRotDeg = camRotation.x;
        var yRotDeg = camRotation.y;
        if(xRotDeg > 180) {
            xRotDeg -= 360;
        }
        if(yRotDeg > 180) {
            yRotDeg -= 360;
        }
        var camPosition = rig.transform.localPosition;
        var xMove = (yRotDeg*horizMax/45) - camPosition.x;
        var yMove = (xRotDeg-cameraStartRotation.x)/-45*vertMax - camPosition.y;
        this.InputMove(xMove, yMove);
    }
    /// <summary>
    /// Applies a step to the rig offset, then derives all rotation from the resulting percentages:
    /// camera pitch up to ±45° and yaw up to ±60°, and rig yaw up to 45° with roll up to ∓60°.
    /// </summary>
    void InputMove(float xMove, float yMove) {
        var camPosition = rig.transform.localPosition;
        rig.transform.localPosition = new Vector3(camPosition.x + xMove, camPosition.y + yMove, camPosition.z);

        turnPercent = rig.transform.localPosition.x / horizMax;
        upPercent = rig.transform.localPosition.y / vertMax;





        cameraHolder.transform.localRotation = Quaternion.Euler(
                                                        new Vector3(cameraStartRotation.x + (upPercent * -45), 
                                                        cameraStartRotation.y + (turnPercent * 60), 
                                                        cameraHolder.transform.localEulerAngles.z)
                                                        );

        rig.transform.localRotation = Quaternion.Euler(new Vector3(cameraHolder.transform.rotation.eulerAngles.x, 
                                                        (rig.transform.localPosition.x / horizMax * 45), 
                                                        turnPercent * -60));

        // Yaw is proportional to the offset: a full horizMax offset turns this transform 15° per
        // call.
        transform.RotateAround(transform.position, transform.up, (rig.transform.localPosition.x / horizMax * 15));

        float posX = rig.transform.localPosition.x;
        // The rig is detached so the sideways translate moves only this transform. Re-parenting
        // keeps the rig's world position, so its local x shrinks by roughly the shift, which
        // recentres the steering. The shift is capped at |posX| so it cannot overshoot centre.
        rig.transform.parent = null;
        transform.Translate( Mathf.Sign(posX) * Mathf.Min(Mathf.Abs(turnPercent * cameraSpeed * Time.deltaTime),  Mathf.Abs(posX) ), 0, 0);
        rig.transform.parent = gameObject.transform;
      

        Vector3 oldPos = model.transform.position;
        Vector3 movementOfSelfPos;
        //source: https://answers.unity.com/questions/1104918/rotating-a-character-controller.html 
        if(model.GetComponent<CharacterController>().enabled) {
            model.transform.parent = null;
            model.GetComponent<CharacterController>().Move(rig.transform.forward * currentSpeed * Time.deltaTime);
            movementOfSelfPos = model.transform.position - oldPos;
        } else {
            movementOfSelfPos = rig.transform.forward * currentSpeed * Time.deltaTime;
        }

        
        transform.position += movementOfSelfPos;
        model.transform.parent = rig.transform;
        
  
    }

    
    /// <summary>
    /// Probes the centre 40 units ahead, then 20 units ahead from points 3 units to the right,
    /// left, below and above. The first hit wins and supplies the out values; if nothing is hit,
    /// the outs come from the last probe, with a zero normal and distance 1.
    /// </summary>
    CollisionResult TestForCollisions(out Vector3 newDirection, out Vector3 surfaceNormal, out float distance) {
        
        var endPos = rig.transform.position + (rig.transform.forward * 40);
        var startPos = rig.transform.position;

        if(testProd(startPos, endPos , out newDirection, out surfaceNormal, out distance) == CollisionResult.HitWall) {
            return CollisionResult.HitWall;
        }

        //First right, then left
        startPos = rig.transform.position + (3 * rig.transform.right);
        endPos = startPos + (rig.transform.forward * 20);
        if(testProd(startPos, endPos, out newDirection, out surfaceNormal, out distance) == CollisionResult.HitWall) {
            return CollisionResult.HitWall;
        }
        startPos = rig.transform.position - (3 * rig.transform.right);
        endPos = startPos + (rig.transform.forward * 20);
        if(testProd(startPos, endPos, out newDirection, out surfaceNormal, out distance) == CollisionResult.HitWall) {
            return CollisionResult.HitWall;
        }

        // Then Down then up
        startPos = rig.transform.position - (3 * rig.transform.up);
        endPos = startPos + (rig.transform.forward * 20);
        if(testProd(startPos, endPos, out newDirection, out surfaceNormal, out distance) == CollisionResult.HitWall) {
            return CollisionResult.HitWall;
        }
        startPos = rig.transform.position + (3 * rig.transform.up);
        endPos = startPos + (rig.transform.forward * 20);
        if(testProd(startPos, endPos, out newDirection, out surfaceNormal, out distance) == CollisionResult.HitWall) {
            return CollisionResult.HitWall;
        }
        
        return CollisionResult.None;
    }

    /// <summary>
    /// One probe: on a hit, the heading reflected off the surface, the surface normal and the hit's
    /// fraction of the probe's length (0..1).
    /// </summary>
    CollisionResult testProd(Vector3 start, Vector3 end, out Vector3 newDirection, out Vector3 surfaceNormal, out float distance) {
        RaycastHit hit;
        if (Physics.Linecast(start, end, out hit)) {
            newDirection = Vector3.Reflect((end - start).normalized, hit.normal);
            surfaceNormal = hit.normal;
            distance = hit.distance / Vector3.Distance(start, end);
            return CollisionResult.HitWall;
        }
        newDirection = end - start;
        surfaceNormal = Vector3.zero;
        distance = 1;
        return CollisionResult.None;
    }

    public void OnTriggerEnter(Collider other) {
        
    }

    public void OnTriggerExit(Collider other) {
        
    }

    /// <summary>
    /// Plays the FMOD one-shot at the bird's position and fires the animator trigger.
    /// </summary>
    public void Chirp() {
        FMODUnity.RuntimeManager.PlayOneShot("event:/Tori Chirp Sound Library", transform.position);
        anim.SetTrigger("Chirp");
    }

    /// <summary>
    /// The curve is √(3t): t = 0 gives red, t = 1/3 gives white, and t = 0.12 gives 0.6 of the way.
    /// Larger t pushes past white because the lerp is unclamped, and negative t makes Mathf.Pow
    /// return NaN.
    /// </summary>
    public void UpdateColor(float t)
    {
        this.toriRend.materials[0].color = Color.LerpUnclamped(torired, toriwhite,  Mathf.Pow(3f*t, 0.5f));
    }
}
