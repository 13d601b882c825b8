/*
 * Drives the two circular countdowns of a kitchen item: a make timer shown in a normal or variant
 * style, and a bad timer. Each is drawn by writing remaining/total*360 to its material's "_Angle".
 * The owner calls Init with its KitchenControl and then UpdateGress every frame; when a timer
 * reaches zero, its indicator hides and the control's ChangeNextStatus is called. While the make
 * timer runs, actions added with AddMakeTimeChange fire at fractions of its total by calling Enter
 * on their status cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class MakeProgress : MonoBehaviour {
    GameObject badGress;
    GameObject makeGress;
    GameObject makeVariantGress;
    GameObject safeTip;
    Material badMaterial;
    Material makeMaterial;
    Material makeVariantMaterial;
    
    /// <summary>
    /// Remaining seconds count down here; the Total fields keep the starting value for the ratio.
    /// </summary>
    float makeTime;
    float badTime;
    float TotalMakeTime;
    float TotalBadTime;
    
    KitchenControl control;  
    /// <summary>
    /// Set by whichever of Start or Init runs first, so the lookups happen only once.
    /// </summary>
    bool init = false;
    GameObject tmpMakeGress;
    Material tmpMakeMaterial;

    List<TimeAction> actions;
    TimeAction pendingAction;
    AudioSource badSource;
    /// <summary>
    /// t is a fraction of TotalMakeTime: with t of 0.5 and a 4-second make, the cells enter once 2
    /// seconds have passed.
    /// </summary>
    class TimeAction{
        public float t;
        public List<StatusCell> cells;
    }
    
    void Start(){
        CacheComponent();       
    }
    
    private void CacheComponent(){
        if (init) {
            return;
        }
        init = true;
        badGress = transform.Find("badGress").gameObject;
        makeGress = transform.Find("makeGress").gameObject;
        makeVariantGress = transform.Find("makeVariantGress").gameObject;
        safeTip = transform.Find("safeTip").gameObject;
        
        // Reading .material gives each renderer its own material instance; OnDestroy destroys
        // these three.
        badMaterial = badGress.transform.Find("material").GetComponent<SpriteRenderer>().material;
        makeMaterial = makeGress.transform.Find("material").GetComponent<SpriteRenderer>().material;
        makeVariantMaterial = makeVariantGress.transform.Find("material").GetComponent<SpriteRenderer>().material;
        
        ResetGress();
    }
    
    public void Init(KitchenControl kitchen){
        control = kitchen;
        if (!init) {
            CacheComponent();
        }
        badSource = null;
    }
    
    /// <summary>
    /// Picks which indicator and material UpdateGress animates; the make timer restarts at t even
    /// if one was already running.
    /// </summary>
    public void SetMakeTime(float t,bool variant = false){
        TotalMakeTime = t;
        makeTime = t;
        
        if (variant) {
            makeVariantGress.SetActive(true);
            makeGress.SetActive(false);
            tmpMakeGress = makeVariantGress;
            tmpMakeMaterial = makeVariantMaterial;
        }else{
            makeVariantGress.SetActive(false);
            makeGress.SetActive(true);
            tmpMakeGress = makeGress;
            tmpMakeMaterial = makeMaterial;
        }
        
        safeTip.SetActive(false);
    }
    
    public void SetBadTime(float t){
        badSource = null;
        TotalBadTime = t;
        badTime = t;  
        badGress.SetActive(true);
        safeTip.SetActive(false);
    }
    
    public void UpdateGress(){        
        if (makeTime > 0) {
            makeTime -= Time.deltaTime;
            // With 4 seconds total and 1 left, the angle is 90.
            tmpMakeMaterial.SetFloat("_Angle",makeTime/TotalMakeTime*360f);  
            if (pendingAction != null) {
                var elapsed = TotalMakeTime - makeTime;
                // Only the pending action is checked, so several actions due in the same frame
                // fire one per frame.
                if (elapsed >= pendingAction.t * TotalMakeTime) {
                    for (int i = 0; i < pendingAction.cells.Count; i++) {
                        pendingAction.cells[i].Enter(control);
                    }
                    // The pending action is held in pendingAction and the rest queue in actions, so
                    // each fires at most once, in the order they were added.
                    if (actions.Count > 0) {
                        pendingAction = actions[0];
                        actions.RemoveAt(0);
                    }else{
                        pendingAction = null;
                    }
                }
            }          
            if (makeTime <= 0) {
                tmpMakeGress.SetActive(false);
                control.ChangeNextStatus();
            }
        }
        
        // The two timers are independent, and each one that expires calls ChangeNextStatus, so
        // both can do so in the same frame.
        if (badTime > 0) { 
            badTime -= Time.deltaTime;
            badMaterial.SetFloat("_Angle",badTime/TotalBadTime*360f);
            if (badTime <= 0) {
                SoundMgr.Instance.StopSoundBySource(badSource);
                badSource = null;
                badGress.SetActive(false);
                control.ChangeNextStatus();
            }
        }
    }
    
    /// <summary>
    /// Zeroing both timers makes UpdateGress do nothing until SetMakeTime or SetBadTime runs again.
    /// </summary>
    public void ResetGress(){
        SoundMgr.Instance.StopSoundBySource(badSource);
        badTime = 0;
        makeTime = 0;
        badGress.SetActive(false);
        makeGress.SetActive(false);
        makeVariantGress.SetActive(false);
        safeTip.SetActive(false);
        // Clearing the queue leaves pendingAction untouched, so an action already pending can
        // still fire on the next make run.
        if (actions != null) {
            actions.Clear();
        }
    }
    
    /// <summary>
    /// Only the visuals change; makeTime and badTime keep counting, so UpdateGress can still expire
    /// them.
    /// </summary>
    public void SetSafe(){
        badGress.SetActive(false);
        makeGress.SetActive(false);
        makeVariantGress.SetActive(false);
        safeTip.SetActive(true);
    }
    
    void OnDestroy(){
        SoundMgr.Instance.StopSoundBySource(badSource);
        Destroy(makeMaterial);
        Destroy(badMaterial);
        Destroy(makeVariantMaterial);
        actions = null;
    }

    public void AddMakeTimeChange(float t,List<StatusCell> cells){
        var action = new TimeAction();
        action.t = t;
        action.cells = cells;
        if (actions == null) {
            actions = new List<TimeAction>();
        }
        // The first action becomes the pending one; only later ones queue behind it.
        if (pendingAction == null) {
            pendingAction = action;
        }else{
            actions.Add (action);
        }
    }
}
