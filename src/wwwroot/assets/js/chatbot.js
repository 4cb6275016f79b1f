// Asistente de chat de la página: responde por palabras clave. La página lo carga al final,
// cuando el documento ya está completo, así que arranca en seguida.
(function () {
  "use strict";

  var boton = document.createElement("button");
  boton.type = "button";
  boton.className = "chatbot-boton";
  boton.title = "Asistente";
  boton.innerHTML = '<i class="bi bi-chat-dots"></i>';

  var panel = document.createElement("div");
  panel.className = "chatbot-panel";
  panel.innerHTML = '<div class="chatbot-titulo">Asistente de Transportes Ejemplo</div>' +
    '<div class="chatbot-mensajes"></div>' +
    '<form class="chatbot-form"><input type="text" placeholder="Escribe tu pregunta" aria-label="Pregunta">' +
    '<button type="submit">Enviar</button></form>';
  document.body.append(boton, panel);

  var mensajes = panel.querySelector(".chatbot-mensajes");
  var entrada = panel.querySelector("input");

  boton.addEventListener("click", function () {
    if (panel.classList.toggle("abierto")) entrada.focus();
  });

  function agregar(quien, texto) {
    var mensaje = document.createElement("div");
    mensaje.className = "chatbot-mensaje " + quien;
    mensaje.textContent = texto;
    mensajes.append(mensaje);
    mensajes.scrollTop = mensajes.scrollHeight;
    return mensaje;
  }

  function responder(pregunta) {
    var texto = pregunta.toLowerCase().normalize("NFD").replace(/[\u0300-\u036f]/g, "");
    var tiene = function (palabras) {
      return palabras.some(function (p) { return texto.indexOf(p) >= 0; });
    };

    if (tiene(["destino"])) {
      var respuesta = agregar("bot", "Buscando nuestros destinos...");
      fetch("/Home/Destinos").then(function (r) { return r.json(); }).then(function (destinos) {
        respuesta.textContent = "Viajamos a: " + destinos.join(", ") + ".";
      });
    } else if (tiene(["factura", "ticket"])) {
      agregar("bot", "Para facturar, escribe el número de tu boleto en la sección Facturación/Tickets y presiona Ingresar.");
    } else if (tiene(["boleto", "comprar", "viaje"])) {
      var compra = agregar("bot", "Para comprar, elige origen, destino y fecha en Buscar viaje; después, los pasajeros, sus asientos y el método de pago.");
      var abrir = document.createElement("button");
      abrir.type = "button";
      abrir.className = "btn btn-primary btn-sm d-block mt-2";
      abrir.textContent = "Buscar viaje";
      abrir.addEventListener("click", function () {
        bootstrap.Modal.getOrCreateInstance(document.getElementById("ModalMovil")).show();
      });
      compra.append(abrir);
    } else if (tiene(["contacto", "telefono", "correo"])) {
      var telefono = document.querySelector('a[href^="tel:"]').getAttribute("href").slice(4);
      var correo = document.querySelector('a[href^="mailto:"]').getAttribute("href").slice(7);
      agregar("bot", "Llámanos al " + telefono + " o escríbenos a " + correo + ".");
    } else {
      agregar("bot", "Puedo ayudarte con: destinos, compra de boletos, facturación y contacto.");
    }
  }

  panel.querySelector("form").addEventListener("submit", function (evento) {
    evento.preventDefault();
    var pregunta = entrada.value.trim();
    if (!pregunta) return;
    agregar("usuario", pregunta);
    entrada.value = "";
    responder(pregunta);
  });
})();
