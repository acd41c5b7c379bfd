/*
 * Dissolves an object over a set time and then destroys it. Setup switches every child
 * MeshRenderer to a dissolve shader. Each frame, Update lowers the shader's _dissolve value from
 * 0.5 to 0 and destroys the GameObject once the set time has passed.
 */
using UnityEngine;

namespace Core.Environments {
public class Terminator : MonoBehaviour {
    private float _terminateSpeed;
    private float _time;
    private MeshRenderer[] _meshRends;

    private bool _setuped;

    // Use this for initialization
    void Start() {
        _meshRends = GetComponentsInChildren<MeshRenderer>();
    }

    public void Setup(float terminateSpeed) {
        _time = 0;
        _terminateSpeed = terminateSpeed;
        _setuped = true;

        _meshRends = GetComponentsInChildren<MeshRenderer>();
        Shader shader = Shader.Find("LastMaverick/vegetation_Dissolve");
        foreach (MeshRenderer meshRenderer in _meshRends) {
            // Using .material gives each renderer its own material instance, so the shader swap
            // only affects this object.
            meshRenderer.material.shader = shader;
        }
    }


    // Update is called once per frame
    void Update() {
        _time += Time.deltaTime;


        for (var i = 0; i < _meshRends.Length; i++) {
            // The value falls linearly with elapsed time. With a time of 0.75 s, it is 0.25 at
            // 0.375 s and reaches 0 at 0.75 s, which is also when the object is destroyed.
            var valToSet = Mathf.Lerp(0.5f, 0, _time / _terminateSpeed);
            _meshRends[i].material.SetFloat("_dissolve", valToSet);
        }

        if (_time >= _terminateSpeed) {
            Destroy(gameObject);
        }
    }
}
}
