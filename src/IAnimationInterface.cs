/*
 * What a drum kit's animation controller offers: the 3D kit's AnimationController and the 2D
 * BeatpadAnimationController both animate a drum by its play ID on strike and on release.
 */
public interface IAnimationInterface
{
    void PlayDrumDownAnimation(int playID);

    void PlayDrumUpAnimation(int playID);
}
