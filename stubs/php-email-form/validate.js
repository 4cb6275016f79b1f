/*
 * Sustituto del script del formulario de contacto de la plantilla de la página
 * (assets/vendor/php-email-form/validate.js), que ningún registro de paquetes sirve. Hace lo que la
 * página espera de él: envía con fetch cada formulario con clase "php-email-form" y muestra su
 * .loading, .sent-message o .error-message.
 */
(function () {
  "use strict";

  document.querySelectorAll(".php-email-form").forEach(function (form) {
    form.addEventListener("submit", function (event) {
      event.preventDefault();
      var loading = form.querySelector(".loading");
      var error = form.querySelector(".error-message");
      var sent = form.querySelector(".sent-message");
      loading.classList.add("d-block");
      error.classList.remove("d-block");
      sent.classList.remove("d-block");

      fetch(form.getAttribute("action"), { method: "POST", body: new FormData(form) })
        .then(function (respuesta) { return respuesta.text(); })
        .then(function (texto) {
          loading.classList.remove("d-block");
          if (texto.trim() === "OK") {
            sent.classList.add("d-block");
            form.reset();
          } else {
            throw new Error(texto || "No se pudo enviar el mensaje.");
          }
        })
        .catch(function (e) {
          loading.classList.remove("d-block");
          error.textContent = e.message;
          error.classList.add("d-block");
        });
    });
  });
})();
