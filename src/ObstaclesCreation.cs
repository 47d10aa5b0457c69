/*
 * Spawns obstacles at random intervals to the right of this object. Update counts a timer down by
 * frame time. Once the timer falls below zero, it draws a new 0.3–0.8 second delay and places one
 * random prefab 25–65 units right of this object. The prefab gets a random y between -15 and 15
 * and a uniform scale of 0.5–0.8.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstaclesCreation : MonoBehaviour
{
    
    public List <GameObject> obstaclesPrefabList;
     private float timer;
    
    
    // Start is called before the first frame update
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
        // The timer starts at 0, so the first frame spawns at once.
        timer -= Time.deltaTime;

       if(timer < 0f){  
            SetRandomTimer();
           CreateObstacle(25f, 65f, 10f);
       
       }
     
    }
    
   void CreateObstacle (float minPositionX, float maxPositionX, float height){
       
       // The int overload excludes the max, so the index stays valid, but the list needs at least
       // one prefab.
       int randomPrefabIndex = Random.Range(0, obstaclesPrefabList.Count);
       
       GameObject obstacle = Instantiate(obstaclesPrefabList[randomPrefabIndex]);
       
       float rndDistance = Random.Range(minPositionX, maxPositionX);
       float y = Random.Range(-15f, 15f);
       
       obstacle.transform.localPosition = new Vector2 (this.transform.position.x + rndDistance, y);
       
       float newScale = Random.Range(0.5f,0.8f);
       obstacle.transform.localScale = new Vector3 (newScale, newScale, 1f);
   }
   
    void SetRandomTimer (){
       timer = Random.Range(0.3f,0.8f);
   }
   
}
