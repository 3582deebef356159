/*
 * Fades a form by lowering its opacity in equal steps from full, repainting after each; with 4
 * steps it shows 1, 0.75, 0.5 and 0.25.
 */
using System.Windows.Forms;

namespace FormFader {
    public static class FadeEffect {
        public static void FadeForm(Form f,
                                    byte NumberOfSteps) {
            var stepOpacity = (float)(100.0 / NumberOfSteps);
            float startingPoint = 100.0f;
            for (byte i = 0; i < NumberOfSteps; i++) {
                f.Opacity = startingPoint / 100;
                f.Refresh();
                startingPoint -= stepOpacity;
            }

        }
    }
}
