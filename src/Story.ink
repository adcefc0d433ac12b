-> start

=== start ===
An old hermit bars the mountain path. "Turn back, traveller." #Hermit #Mountain #1 #1 #event:/Sfx/Wind #event:/Swipe/Left&event:/Swipe/Right
* [Listen to him] -> warning
* [Push past him] -> market

=== warning ===
A wanderer climbs up behind you. "The pass is closed. Come down with me." #Wanderer #Mountain #Null #2 #Null #Null
* [Camp on the pass] -> ending
* [Follow the wanderer] -> market

=== market ===
In the valley a merchant holds out a map. "Only ten coins." #Merchant #Village #2 #3 #event:/Sfx/Bell #Null
* [Buy the map] -> ending
* [Walk on] -> ending

=== ending ===
Night falls, and your journey ends here. #Null #Null #3 #Null #Null #Null
-> END
